/*
 * Each test opens the camp on a new device through Camp, sometimes after changing that character's
 * server state, and then drives the UI with Do. It then checks the text Do returns, the state of
 * scene objects, or the network log that Printed returns. The first test relies on a new
 * character's starting values: 1,000 gold, 0 gems and 100 bones. Every test uses its own device
 * id, so no test sees another's character. The Engine collection makes xUnit run these tests one
 * at a time with the other classes in that collection, which share the engine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Tests.Camp
{
    // K1-K6: the camp hub, its sections, tooltips, toasts and the achievement banner; CH1/CH2: chat login and notices; B7: quit.
    [Collection("Engine")]
    public class CampTests : CampSession
    {
        [Fact]
        public void K1_EnterTheCamp_ShowsTheHeaderAndPlaysTheCampMusic()
        {
            Camp("k1-device-0001");
            string shown = Do("show");
            Shows(shown, "gold: 1,000", "gem: 0", "bone: 100", "level: 1", "quest_highlight");
            Assert.Equal("BGM_Camp_01", AudioController.GetCurrentMusic().audioID);
        }

        [Fact]
        public void K2_OpenAndCloseASection_SetsTheTitleAndThePanel()
        {
            Camp("k2-device-0001");
            Assert.Contains("title: Inventory", Do("press inventory_btn", "show"));
            Assert.True(Object.FindObjectOfType<Barracks>().panel.IsVisible);
            // Back returns the title to Camp and hides the Barracks panel again, so opening a
            // section and closing it must be symmetric.
            Assert.Contains("title: Camp", Do("press Back", "show"));
            Assert.False(Object.FindObjectOfType<Barracks>().panel.IsVisible);
            // Once the section is closed, no Back control is left; Do reports this in its returned
            // text instead of failing the test.
            Assert.Contains("no control Back to press", Do("press Back"));
        }

        [Fact]
        public void K3_Tooltip_ShowsTheKeywordsTooltipAndHides()
        {
            // With exp 1000 the manufacture section opens; a new character gets the level-5 toast
            // instead, as M1_BelowLevel5_ShowsANeedLevelToast shows.
            Camp("k3-device-0001", (st, ch) => ch.exp = 1000);
            Do("press manufacture_btn");
            var sprites = dfControl.VisibleControls().Where(c => c.name == "Sprite").ToList();
            // Several visible controls share the name Sprite, so the test finds the position of
            // the one under material2 and passes it after the name in the hover command.
            int icon = sprites.FindIndex(c => c.Parent.name == "material2");
            Assert.Contains("tooltip: Iron Ore: mined in the Ruin Village", Do("hover Sprite " + icon, "show"));
            // Hovering any other control hides the tooltip again.
            Do("hover title");
            Assert.False(CampMgr.Instance.tooltipPanel.IsVisible);
            // A tooltip keyword with no entry must leave the panel hidden rather than show an
            // empty tooltip.
            sprites[icon].Tooltip = "NOSUCHKEYWORD";
            Do("hover Sprite " + icon);
            Assert.False(CampMgr.Instance.tooltipPanel.IsVisible);
        }

        [Fact]
        public void K5_CH2_ServerNotice_ShowsAsANoticeToast()
        {
            Camp("k5-device-0001");
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "text", "Double gold this weekend!" } });
                // The notice is posted as a form field to the running server's admin endpoint on
                // the session's port.
                var post = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + port + "/admin/notice") { Content = form };
                Assert.True(http.Send(post).IsSuccessStatusCode);
            }
            // Waiting one step gives the notice time to reach the client before the toast text is
            // read.
            Assert.Contains("label: Double gold this weekend!", Do("wait 1", "show"));
        }

        [Fact]
        public void K6_AchievementComplete_ShowsTheBanner()
        {
            // These materials are the recipe for Novice Gauntlet +1, the same as in
            // M4_MakeAnItem_ShowsTheResult; making the first item completes the Smith achievement.
            Camp("k6-device-0001", (st, ch) => { ch.exp = 1000; st.AddItem(ch, 90000, 3); st.AddItem(ch, 90002, 2); });
            Do("press manufacture_btn", "press Craft", "press ManufactureItem", "press make");
            Assert.Equal("Achievement: Smith", CampMgr.Instance.achievementPanel.GetComponentInChildren<dfLabel>().Text);
        }

        [Fact]
        public void CH1_AfterLogin_TheChatServerAcceptsTheUsersLogin()
        {
            NewPlayer("ch1-device-0001", "Chatter");
            // Boot starts at the login screen rather than the camp, so the guest login and the
            // chat login that follows it show up in the printed log.
            Boot("ch1-device-0001");
            string printed = Printed("press guest_login", "press OK", "wait 1");
            Assert.Contains("chat Login_Request Chatter -> Login_Response isLogin=True", printed);
        }

        [Fact]
        public void B7_EscapeInTheCamp_AsksThenQuits()
        {
            Camp("b7-device-0001");
            Assert.Contains("Contents: Quit the game?", Do("key Escape", "show"));
            Do("press OK");
            // Confirming the quit dialog sets the application's quit flag; the test does not check
            // that the process ends.
            Assert.True(Application.quitRequested);
        }
    }
}
