/*
 * Checks that after boot an unknown keyword gives an empty string from both the localized name and
 * the localized contents lookup.
 */
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class LocalizeTests : Tests.Start.GameSession
    {
        [Fact]
        public void LO1_UnknownKeywordGivesEmptyText()
        {
            Boot("lo1-device-0001");
            Assert.Equal(string.Empty, Util.LocalizedNameString("NO_SUCH_KEYWORD"));
            Assert.Equal(string.Empty, Util.LocalizedContentsString("NO_SUCH_KEYWORD"));
        }
    }
}
