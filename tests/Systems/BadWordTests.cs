using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class BadWordTests
    {
        static bool CheckBadWords(SystemLanguage? language_saved_as, string name)
        {
            Game.NewDevice();
            if (language_saved_as != null)
            {
                SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)language_saved_as.Value);
                SaveDataMgr.SaveApplicationData();
            }
            GameObject go = new GameObject("CreateCharacterGUI");
            go.SetActive(false);
            CreateCharacterGUI gui = go.AddComponent<CreateCharacterGUI>();
            return (bool)typeof(CreateCharacterGUI).GetMethod("CheckBadWords", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gui, new object[] { name });
        }

        [Fact]
        public void BW1_NicknameFilterUsesTheSavedLanguage()
        {
            Assert.False(CheckBadWords(SystemLanguage.Korean, "검은기사"));
            Assert.True(CheckBadWords(SystemLanguage.Korean, "왕병신"));
            Assert.False(CheckBadWords(SystemLanguage.English, "DarkKnight"));
            Assert.True(CheckBadWords(SystemLanguage.English, "bastard"));
            Assert.True(CheckBadWords(SystemLanguage.Korean, "shit"));   // the global list goes with every language
        }

        [Fact]
        public void BW1_NoSavedLanguageChecksOnlyTheGlobalList()
        {
            Assert.False(CheckBadWords(null, "bastard"));
            Assert.True(CheckBadWords(null, "porn"));
        }
    }
}
