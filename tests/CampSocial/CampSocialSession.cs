using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.CampSocial
{
    // Players meet in the camp: each on its own device, logged in one after the other against the one server.
    public class CampSocialSession : Tests.Start.GameSession
    {
        protected static string Unique(string name)
        {
            // Six hex characters of a new GUID, e.g. "a1-" becomes "a1-3f9c2b".
            return name + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        // What a won quest leaves in the server's record; the quest board fetches it.
        protected static void Cleared(string device, int quest)
        {
            // Key 1 holds an A rank.
            Server(s => Char(device).quests[quest] = new SortedDictionary<byte, byte> { { 1, (byte)BMNet.ClearRankType.A } });
        }

        // What pressing Request on another player's row leaves on the server.
        protected static void Requested(string from, string to)
        {
            Server(s => s.requests.Add(new GameServer.FriendRequest { request_sn = s.NextSn(), from = Char(from).character_sn, to = Char(to).character_sn }));
        }

        // The player has cleared The Hound's Den (the friends section's condition) and the quest board has fetched it.
        protected void Veteran(string device)
        {
            Cleared(device, 20005);
            // Opening and closing the quest board makes it fetch the record.
            Do("press quest_btn", "press Back");
        }

        // The visible text of a control, null if none is shown.
        protected static string Shown(string control)
        {
            dfControl c = dfControl.FindVisible(control);
            return c == null ? null : c.ShownText;
        }

        // The newest toast shown.
        protected static string Toast()
        {
            // The last ToastText is the newest; null when none is shown.
            dfControl last = dfControl.VisibleControls().LastOrDefault(c => c.name == "ToastText");
            return last == null ? null : last.ShownText;
        }

        protected static bool Visible(string control)
        {
            return dfControl.FindVisible(control) != null;
        }

        // The text of a control on the list row whose Name reads name.
        protected static string InRow(string control, string name)
        {
            // StartsWith also matches a longer name with the same prefix. First throws if no row
            // matches.
            return dfControl.VisibleControls().First(c => c.name == control && c.Parent.Controls.Any(x => x.name == "Name" && x.ShownText.StartsWith(name))).ShownText;
        }

        // The index (for "press BUTTON N") of the button on the list row whose Name reads name.
        protected static int Row(string button, string name)
        {
            // The index counts all visible buttons of that name, as "press BUTTON N" does.
            List<dfControl> all = dfControl.VisibleControls().Where(c => c.name == button).ToList();
            int i = all.FindIndex(c => c.Parent.Controls.Any(x => x.name == "Name" && x.ShownText.StartsWith(name)));
            // Fails naming the row instead of passing -1 on.
            Assert.True(i >= 0, "no row " + name);
            return i;
        }
    }
}
