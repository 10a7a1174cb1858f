using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class SaveDataTests
    {
        static WebController Character(long character_sn)
        {
            WebController web = Game.Add<WebController>("WebController");
            web.character_sn = character_sn;
            Engine.Step();
            return web;
        }

        [Fact]
        public void SD1_OptionsAndCharacterFileSurviveARestart()
        {
            Game.NewDevice();
            Game.Add<GameCore>("GameCore");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "ApplicationData")));
            Assert.Equal(1f, GameCore.bgmVolume);
            Assert.False(GameCore.useBloom);
            Assert.True(GameCore.useGore);
            byte language;
            Assert.True(SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out language));
            Assert.Equal((byte)Application.systemLanguage, language);

            GameCore.BGMVolume = 0.25f;
            GameCore.UseGore = false;
            Assert.True(SaveDataMgr.SaveApplicationData());
            Character(1234);
            SaveDataMgr.WriteUserData<bool>("?tag=FIRSTUPGRADE", true);
            SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", new Dictionary<int, int> { { 20005, 3 } });
            Assert.True(SaveDataMgr.SaveUserData());

            Game.Restart();
            GameCore.bgmVolume = 1f; GameCore.useGore = true;
            Game.Add<GameCore>("GameCore");
            Assert.Equal(0.25f, GameCore.bgmVolume);
            Assert.False(GameCore.useGore);
            Character(1234);
            Assert.True(SaveDataMgr.ExistUserData("?tag=FIRSTUPGRADE"));
            Dictionary<int, int> clear;
            Assert.True(SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clear));
            Assert.Equal(3, clear[20005]);
        }

        [Fact]
        public void SD1_MissingFileAndTagsGiveDefaults()
        {
            Game.NewDevice();
            Character(99);
            bool flag;
            Assert.False(SaveDataMgr.LoadUserData<bool>("?tag=FIRSTFRIENDS", out flag));
            Assert.False(flag);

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
