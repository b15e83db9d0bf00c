/*
 * Points the proxy at a free port where nothing listens, so every cloud call fails to connect.
 * Both services must report this as ReturnVal -1 with error text, and the main service's text
 * begins with the exception type name.
 */
using WebServiceLib;
using Xunit;

namespace Program.Tests
{
    public class NoServerTests
    {
        [Fact]
        public void CloudCallsWithNoServerEndInMinusOneWithTheErrorText()
        {
            Proxy.PointAt(Proxy.FreePort());

            ServerResult cloud = CMSServerService.CommonGet("www.example.com", "MaintainInfo");
            Assert.Equal(-1, cloud.ReturnVal);
            Assert.StartsWith("System.Net.WebException,", cloud.ReturnStr);

            ServerResult union = CMSLinkUnionService.GetInstance().CommonGet("LinkStat", "www.example.com", string.Empty);
            Assert.Equal(-1, union.ReturnVal);
            Assert.False(string.IsNullOrEmpty(union.ReturnStr));
        }
    }
}
