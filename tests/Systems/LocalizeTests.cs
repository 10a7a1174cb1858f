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
