/*
 * Runs host commands against a TestHost left at its default API address, with no catalogue server
 * started, and reads what the show and call commands print.
 */
using Xunit;

public class HostTests
{
    [Fact]
    public void WithNoServerTheWarningBannerShowsAndCheckNetworkHidesIt()
    {
        using (TestHost t = new TestHost())
        {
            Assert.Contains("networkWarningBanner", t.Run("wait 2", "show networkWarningBanner"));
            Assert.Contains("error: no active object networkWarningBanner", t.Run("call UIController.UIController.checkNetwork", "show networkWarningBanner"));
            Assert.StartsWith("error: no method", t.Run("call UIController.UIController.nosuch"));
        }
    }
}
