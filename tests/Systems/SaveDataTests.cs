/*
 * Checks that saved data lasts across restarts: the inventory highlight state after a reboot on
 * the same folder, and a file holding only the music volume keeping it while the other options get
 * defaults.
 */
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class SaveDataTests : Tests.Start.GameSession
    {
        [Fact]
        public void SD1_TheCharactersFileSurvivesARestart()
        {
            ToCamp("sd1-device-0001", "Saver", (s, c) => c.exp = 100);
            Assert.Contains("inventory_highlight", Do("show"));
            Do("press inventory_btn");
            // Passing Application.RunFolder boots the same device folder again, so the files
            // written before stay.
            Boot("sd1-device-0001", 0, Application.RunFolder);
            Do("press guest_login", "press OK");
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
            // Opening the inventory once clears its highlight, and that cleared state must still
            // hold after the reboot.
            Assert.DoesNotContain("inventory_highlight", Do("show"));
        }

        [Fact]
        public void SD1_AFileHoldingOnlyTheVolume_KeepsItAndGetsTheDefaults()
        {
            Game.NewDevice();
            SaveDataMgr.WriteApplicationData<float>("?tag=BGMVOLUME", 0.5f);
            SaveDataMgr.SaveApplicationData();
            Boot("sd1-device-0002", 0, Application.RunFolder);
            Assert.Equal(0.5f, GameCore.bgmVolume);
            // etcVolume was never written, so it takes its default of 1.
            Assert.Equal(1f, GameCore.etcVolume);
        }
    }
}
