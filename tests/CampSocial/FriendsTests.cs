/*
 * Tests the friends section: its unlock condition, the friend list, removal, recommendations,
 * search and incoming requests, and viewing a friend. Friends() writes a mutual friendship
 * straight into both server records before the first player reaches the camp. Requested and
 * Veteran, from the session base, set up pending requests and the Hound's Den clear. Buttons sit
 * in rows, so each is pressed by the index that Row finds from the row's Name text.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.CampSocial
{
    [Collection("Engine")]
    public class FriendsTests : CampSocialSession
    {
        // Two friends as an accepted request leaves them; the second logs in to the camp.
        void Friends(string a, string na, string b, string nb)
        {
            NewPlayer(b, nb);
            // Both friends lists get the other's character_sn inside the setup callback, so no
            // request has to be sent and accepted.
            ToCamp(a, na, (s, c) => { c.friends.Add(Char(b).character_sn); Char(b).friends.Add(c.character_sn); });
        }

        [Fact]
        public void F1_OpenFriends_NeedsTheHoundsDenFirst()
        {
            string a = Unique("f1-");
            ToCamp(a, Unique("F1a"));
            // Before quest 20005 is recorded as cleared, the button only shows a toast and the
            // section stays closed.
            Do("press friends_btn");
            Assert.Equal("Clear The Hound's Den 1 first.", Toast());
            Assert.Null(Shown("friendsCount"));

            // Veteran records the clear and visits the quest board so the client fetches it. After
            // that the section opens and saves the FIRSTFRIENDS flag.
            Veteran(a);
            Do("press friends_btn");
            Assert.Equal("Friends", Shown("title"));
            Assert.Equal("Friends 0", Shown("friendsCount"));
            Assert.True(SaveDataMgr.ExistUserData("?tag=FIRSTFRIENDS"));
        }

        [Fact]
        public void F2_MyFriends_ListsNameLevelAndSummon()
        {
            string a = Unique("f2a-"), b = Unique("f2b-"), nb = Unique("F2b");
            Friends(a, Unique("F2a"), b, nb);
            string shown = Do("press friends_btn", "show");
            // A new friend shows at level 1 with its summon ready.
            Shows(shown, "Name: " + nb, "Level: 1Lv", "Summon: Summon ready");
            Assert.Equal("Friends 1", Shown("friendsCount"));
        }

        [Fact]
        public void F3_RemoveAFriend_EmptiesBothLists()
        {
            string a = Unique("f3a-"), b = Unique("f3b-"), nb = Unique("F3b");
            Friends(a, Unique("F3a"), b, nb);
            Do("press friends_btn");
            // Removing a friend from one side empties both server lists.
            Do("press Remove " + Row("Remove", nb));
            Assert.Equal("Friends 0", Shown("friendsCount"));
            Assert.Empty(Char(a).friends);
            Assert.Empty(Char(b).friends);
        }

        [Fact]
        public void F4_Recommendations_SendARequest()
        {
            string a = Unique("f4a-"), b = Unique("f4b-"), nb = Unique("F4b");
            NewPlayer(b, nb);
            ToCamp(a, Unique("F4a"));
            Veteran(a);
            // Recommendations are on strip 1 and include the new player b.
            Assert.Contains("Name: " + nb, Do("press friends_btn", "type strip 1", "show"));
            // Requesting b removes b's row and stores a request from a to b.
            string shown = Do("press Request " + Row("Request", nb), "show");
            Assert.DoesNotContain("Name: " + nb, shown);
            Assert.True(Server(s => s.requests.Exists(r => r.from == Char(a).character_sn && r.to == Char(b).character_sn)));
            // Finding b by nickname and requesting again gets the already-sent toast.
            Do("type nickname " + nb, "press search", "press Request");
            Assert.Equal("You have already sent a request to this player.", Toast());
        }

        [Fact]
        public void F5_Search_FindsThePlayerOrSaysNotFound()
        {
            string a = Unique("f5a-"), nb = Unique("F5b");
            NewPlayer(Unique("f5b-"), nb);
            ToCamp(a, Unique("F5a"));
            Veteran(a);
            Do("press friends_btn", "type strip 1", "type nickname " + nb, "press search");
            // The search shows exactly one Name row, b's.
            Assert.Equal(new[] { nb }, dfControl.VisibleControls().Where(c => c.name == "Name").Select(c => c.ShownText));

            Do("type nickname Nobody" + nb, "press search");
            // A nickname no one has gives the not-found toast.
            Assert.Equal("The character was not found.", Toast());
        }

        [Fact]
        public void F6_Requests_DeclineOneAcceptAnother()
        {
            string a = Unique("f6a-"), b = Unique("f6b-"), c = Unique("f6c-"), na = Unique("F6a"), nc = Unique("F6c");
            NewPlayer(a, na);
            NewPlayer(c, nc);
            // Both requests to b are stored before b reaches the camp, which lights friend_alram.
            ToCamp(b, Unique("F6b"), (s, ch) => { Requested(a, b); Requested(c, b); });
            Assert.True(dfControl.FindVisible("friend_alram") != null);
            string shown = Do("press friends_btn", "type strip 2", "show");
            Assert.Contains("Name: " + na, shown);
            Assert.Contains("Name: " + nc, shown);
            // After c is declined and a accepted, strip 2 lists no names. Only a becomes b's
            // friend, c has no friends, and no request to b remains on the server.
            Do("press Decline " + Row("Decline", nc));
            shown = Do("press Accept " + Row("Accept", na), "show");
            Assert.DoesNotContain("Name: ", shown);
            Assert.Equal(new[] { Char(a).character_sn }, Char(b).friends);
            Assert.Empty(Char(c).friends);
            Assert.False(Server(s => s.HasRequest(Char(b))));
        }

        [Fact]
        public void F7_ViewAFriend_ShowsGearAndCharacter()
        {
            string a = Unique("f7a-"), b = Unique("f7b-"), nb = Unique("F7b");
            Friends(a, Unique("F7a"), b, nb);
            Do("press friends_btn");
            // Info opens a tip titled with the friend's name above its gear list.
            string shown = Do("press Info " + Row("Info", nb), "show");
            Assert.Equal(nb + "'s information", Shown("friends_tip"));
            Assert.Contains("Name: Novice Helm", shown);
            // infoStrip 1 shows the character's stats and infoStrip 2 its skills; close removes
            // the tip.
            Do("type infoStrip 1");
            Assert.Equal("1", Shown("LevelValue"));
            Assert.Equal("1,000", Shown("HPValue"));
            Assert.Contains("Sprite: [AddMaxHP]", Do("type infoStrip 2", "show"));
            Do("press close");
            Assert.Null(Shown("friends_tip"));
        }
    }
}
