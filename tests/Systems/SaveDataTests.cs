using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class SaveDataTests : Tests.Start.GameSession
    {
        static WebController Character(long character_sn)
        {
            WebController web = Game.Add<WebController>("WebController");
            web.character_sn = character_sn;
            Engine.Step();
            return web;
        }

        [Fact]
        public void SD1_TheCharactersFileSurvivesARestart()
        {
            ToCamp("sd1-device-0001", "Saver", (s, c) => c.exp = 100);
            Assert.Contains("inventory_highlight", Do("show"));
            Do("press inventory_btn");
            Boot("sd1-device-0001", 0, Application.RunFolder);
            Do("press guest_login", "press OK");
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
            Assert.DoesNotContain("inventory_highlight", Do("show"));
        }

        [Fact]
        public void SD1_MissingFileAndTagsGiveDefaults()
        {
            Game.NewDevice();
            Character(99);
            bool flag;
            Assert.False(SaveDataMgr.LoadUserData<bool>("?tag=FIRSTFRIENDS", out flag));

            // a file holding only the volume: the rest is filled with defaults, the volume stays
            SaveDataMgr.WriteApplicationData<float>("?tag=BGMVOLUME", 0.5f);
            SaveDataMgr.SaveApplicationData();
            Game.Restart();
            GameCore.useBloom = true;
            Game.Add<GameCore>("GameCore");
            Assert.Equal(0.5f, GameCore.bgmVolume);
            Assert.False(GameCore.useBloom);
            Assert.Equal(1f, GameCore.etcVolume);
            byte language;
            Assert.True(SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out language));
        }
    }
}
