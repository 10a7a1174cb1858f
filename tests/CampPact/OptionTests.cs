/*
 * Exercises the Options section opened from the camp: the values it shows, volume sliders that
 * apply at once to AudioController categories, and leaving with Back. Back saves the values and
 * offers a restart only when something changed. A restart is seen through the loaded scene list,
 * Update followed by Login. Other buttons are checked by the URLs or calls they print.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.CampPact
{
    // Options (O1–O6) from the camp's Option section; the device link (D1–D2) is in DeviceLinkTests.
    [Collection("Engine")]
    public class OptionTests : PactSession
    {
        static float Category(string name)
        {
            // This returns the live volume of the AudioController category with that name; First
            // throws if no category matches.
            return UnityEngine.Object.FindObjectOfType<AudioController>().AudioCategories.First(c => c.Name == name).Volume;
        }

        [Fact]
        public void O1_OpenOptions_ShowsTheSavedValues()
        {
            ToCamp("o1-device-0001");
            string s = Do("press option_btn", "show");
            // These are the values on a fresh device: bgm 1, light on, use_everyplay off and
            // English. No saved message shows before anything is changed.
            Shows(s, "title: Options", "bgm: 1", "use_light: [x] Light", "use_everyplay: [ ] Everyplay", "language: English", "version: v1.0");
            Assert.DoesNotContain("The options were saved.", s);
        }

        [Fact]
        public void O2_VolumeSlidersApplyAtOnce()
        {
            ToCamp("o2-device-0001");
            // The bgm slider drives the BGM category and etc drives SFX, both without leaving the
            // screen.
            Do("press option_btn", "type bgm 0.25", "type etc 0.5");
            Assert.Equal(0.25f, Category("BGM"));
            Assert.Equal(0.5f, Category("SFX"));
        }

        [Fact]
        public void O3_SaveOptions_LightOffRestartsTheGame()
        {
            ToCamp("o3-device-0001");
            string s = Do("press option_btn", "type bgm 0.5", "type use_light false", "show");
            // Turning light off unchecks use_shadow on the same screen.
            Assert.Contains("use_shadow: [ ] Shadow", s);
            s = Do("type use_bloom true", "show");
            Assert.Contains("The options were saved.", s);
            s = Do("press Back", "show");
            Assert.Contains("The game restarts to apply the options. Apply now?", s);
            bool light; float bgm;
            // The values are already stored under the USELIGHT and BGMVOLUME tags before OK is
            // pressed; OK only restarts.
            Assert.True(SaveDataMgr.LoadApplicationData("?tag=USELIGHT", out light));
            Assert.False(light);
            Assert.True(SaveDataMgr.LoadApplicationData("?tag=BGMVOLUME", out bgm));
            Assert.Equal(0.5f, bgm);
            loaded.Clear();
            // OK restarts the game, so the scenes loaded since Clear are exactly Update and then
            // Login.
            Do("press OK", "wait 2");
            Assert.Equal(new[] { "Update", "Login" }, loaded);
        }

        [Fact]
        public void O3_LanguageChange_RestartsInKorean()
        {
            ToCamp("o4-device-0001");
            Do("press option_btn", "type language 한국어", "press Back", "press OK", "wait 2");
            // After the restart the login screen's label is in Korean.
            Assert.Contains("sns_label: 구글 플레이 로그인", Do("show"));
        }

        [Fact]
        public void O3_NothingChanged_NoRestart()
        {
            ToCamp("o5-device-0001");
            // Back with nothing changed gives no restart prompt and stays in the camp.
            string s = Do("press option_btn", "press Back", "show");
            Assert.DoesNotContain("Apply now?", s);
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
        }

        [Fact]
        public void O4_PrivacyPolicyAndTerms_OpenTheSite()
        {
            ToCamp("o6-device-0001");
            // Both buttons are pressed in one Printed call, so the captured text holds both
            // OpenURL lines.
            string p = Printed("press option_btn", "press PrivacyPolicy", "press AccessTerms");
            Assert.Contains("OpenURL: http://www.studio.example/Main/PrivacyPolicy", p);
            Assert.Contains("OpenURL: http://www.studio.example/Main/TermsofService", p);
        }

        [Fact]
        public void O5_EveryplayVideos()
        {
            ToCamp("o7-device-0001");
            Assert.Contains("Everyplay: Show", Printed("press option_btn", "press EveryplayVideos"));
        }

        [Fact]
        public void O6_RecordAndShareAVideoFromTheCamp()
        {
            ToCamp("o8-device-0001");
            Assert.DoesNotContain("rec_btn", Do("show"));
            // use_everyplay takes effect only through the restart; the guest login then brings the
            // player back to the camp, where rec_btn shows.
            Do("press option_btn", "type use_everyplay true", "press Back", "press OK", "wait 2");
            Do("press guest_login", "press OK");
            Assert.Contains("rec_btn", Do("show"));
            // The first press starts recording and GameCore.IsRecording turns true; the second
            // press stops it and opens sharing with four metadata values.
            Assert.Contains("Everyplay: StartRecording (max 5 min", Printed("press rec_btn"));
            Assert.True(GameCore.IsRecording());
            string p = Printed("press rec_btn");
            Assert.Contains("Everyplay: StopRecording", p);
            Assert.Contains("Everyplay: ShowSharingModal (4 metadata values)", p);
            Assert.False(GameCore.IsRecording());
        }
    }
}
