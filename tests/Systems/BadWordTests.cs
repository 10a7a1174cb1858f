using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    // The nickname box of character creation: OnDecide strips the spaces, then checks the global list and the saved language's.
    [Collection("Engine")]
    public class BadWordTests : Tests.Start.GameSession
    {
        bool Refused(string name)
        {
            bool refused = Do("type nickname " + name, "press Decide", "show").Contains("This nickname cannot be used.");
            // Dismisses the refusal popup so the next call starts from the nickname box.
            if (refused) Do("press OK");
            return refused;
        }

        [Fact]
        public void BW1_NicknameFilterUsesTheSavedLanguage()
        {
            GuestLogin("bw1-device-0001");
            Assert.True(Refused("bastard"));
            // The language is written and saved, because OnDecide reads the saved value.
            SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)SystemLanguage.Korean);
            SaveDataMgr.SaveApplicationData();
            Assert.True(Refused("왕병신"));
            Assert.False(Refused("bastard"));   // only the English list holds it
            // The accepted name created the character.
            Assert.Equal("bastard", Char("bw1-device-0001").name);
        }
    }
}
