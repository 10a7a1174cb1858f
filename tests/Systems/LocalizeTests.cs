using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class LocalizeTests
    {
        // the Update scene's part: the saved LOCALIZE picks which of the two tables is read
        static void LoadTables()
        {
            SystemDataMgr.Instance.Initialize(new Object[] {
                Resources.Load("SystemData/SystemData_Localize_KR"), Resources.Load("SystemData/SystemData_Localize_EN") });
        }

        static string Localized(string keyword)
        {
            GameObject go = new GameObject("label");
            go.SetActive(false);
            go.AddComponent<dfLabel>().Text = keyword;
            go.AddComponent<Localizer>();
            go.SetActive(true);
            return go.GetComponent<dfLabel>().Text;
        }

        [Fact]
        public void LO1_SavedLanguagePicksTheTableOnTheNextLoad()
        {
            Game.NewDevice();
            SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)SystemLanguage.Korean);
            SaveDataMgr.SaveApplicationData();
            LoadTables();
            Assert.Equal("로딩 중...", Util.LocalizedNameString("LOADING"));
            Assert.Equal("게스트 로그인", Localized("GUESTLOGIN"));

            // the option screen's switch: English is saved, the app restarts and loads again
            SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)SystemLanguage.English);
            SaveDataMgr.SaveApplicationData();
            Game.Restart();
            LoadTables();
            Assert.Equal("Loading...", Util.LocalizedNameString("LOADING"));
            Assert.Equal("Guest Login", Localized("GUESTLOGIN"));
        }

        [Fact]
        public void LO1_UnknownKeywordGivesEmptyText()
        {
            Game.NewDevice();
            LoadTables();
            Assert.Equal("Loading...", Util.LocalizedNameString("LOADING"));
            Assert.Equal(string.Empty, Util.LocalizedNameString("NO_SUCH_KEYWORD"));
            Assert.Equal(string.Empty, Util.LocalizedContentsString("NO_SUCH_KEYWORD"));
        }
    }
}
