/*
 * Checks SiteDetectUtil's site tests against fake sites served by TestSite, which the proxy
 * setting routes every host name to. Sites() builds one handler that answers according to host and
 * path. Tests that need a different page start their own TestSite with a one-line handler. Each
 * TestSite points the proxy at its own new port, so requests reach the one started last.
 */
using System.IO.Compression;
using EVSAREL;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The site detect job's checks against sites served on loopback: www.good.test has robots.txt,
    /// gzip when asked, cache headers, a viewport, images with alt and a 301 from good.test;
    /// www.poor.test has none of them; www.down.test answers 503.
    /// </summary>
    public class SiteDetectUtilTests
    {
        static TestSite Sites()
        {
            return new TestSite((request, response) =>
            {
                string host = request.Url.Host;
                bool good = host.EndsWith("good.test");
                if (host == "www.down.test")
                {
                    response.StatusCode = 503;
                }
                else if (request.Url.AbsolutePath == "/robots.txt")
                {
                    if (good) TestSite.Write(response, "User-agent: *");
                    else response.StatusCode = 404;
                }
                else if (host == "good.test")
                {
                    response.StatusCode = 301;
                    response.RedirectLocation = "http://www.good.test/";
                }
                else if (good && (request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
                {
                    response.AddHeader("Cache-Control", "max-age=600");
                    response.AddHeader("Content-Encoding", "gzip");
                    // leaveOpen is true, so disposing the GZipStream flushes the compressed bytes
                    // without closing OutputStream. TestSite closes the response after the handler
                    // returns.
                    using (var zip = new GZipStream(response.OutputStream, CompressionMode.Compress, true))
                    {
                        byte[] body = System.Text.Encoding.UTF8.GetBytes("<a href=\"/\"><img src=\"a.png\" alt=\"A\"></a>");
                        zip.Write(body, 0, body.Length);
                    }
                }
                else
                {
                    // The plain page: the good site adds Cache-Control and a viewport meta tag. On
                    // both sites this page holds one image without alt, while the gzip page's only
                    // image has alt.
                    if (good) response.AddHeader("Cache-Control", "max-age=600");
                    TestSite.Write(response, (good ? "<meta name=\"viewport\" content=\"width=device-width\">" : "") + "<a href=\"/\"><img src=\"a.png\"></a><a href=\"/b\"><img src=\"b.png\" alt=\"B\"></a>");
                }
            });
        }

        [Fact]
        public void HttpStatusIsSuccessOnlyForA200Page()
        {
            using (Sites())
            {
                Assert.Equal(SiteDetectResultEnum.Success, SiteDetectUtil.HTTPStatus("www.poor.test").DetectResult);
                SiteDetectResult down = SiteDetectUtil.HTTPStatus("www.down.test");
                Assert.Equal(SiteDetectResultEnum.Warn, down.DetectResult);
                Assert.Equal("503", down.DetectResultInfo);
            }
        }

        [Fact]
        public void RobotsExistsFollowsRobotsTxt()
        {
            using (Sites())
            {
                Assert.Equal("存在", SiteDetectUtil.RobotsExists("www.good.test").DetectResultInfo);
                SiteDetectResult missing = SiteDetectUtil.RobotsExists("www.poor.test");
                Assert.Equal("不存在", missing.DetectResultInfo);
                // A 404 on robots.txt gives Warn, not Failed; Failed is left for a site that
                // cannot be reached at all.
                Assert.Equal(SiteDetectResultEnum.Warn, missing.DetectResult);
            }
        }

        [Fact]
        public void ChecksReportFailureWhenTheSiteCannotBeReached()
        {
            // No TestSite is started and nothing listens on this port, so each check fails to
            // connect. Each must report Failed rather than Warn.
            Proxy.PointAt(Proxy.FreePort());
            Assert.Equal(SiteDetectResultEnum.Failed, SiteDetectUtil.RobotsExists("www.good.test").DetectResult);
            Assert.Equal(SiteDetectResultEnum.Failed, SiteDetectUtil.BaiduShoulu("www.good.test").DetectResult);
            Assert.Equal(SiteDetectResultEnum.Failed, SiteDetectUtil.IndexImgAlt("www.good.test").DetectResult);
            Assert.Equal(SiteDetectResultEnum.Failed, SiteDetectUtil.MobileSiteSupport("www.good.test").DetectResult);
        }

        [Fact]
        public void MobileSiteSupportLooksForAViewport()
        {
            using (Sites())
            {
                Assert.Equal(SiteDetectResultEnum.Success, SiteDetectUtil.MobileSiteSupport("www.good.test").DetectResult);
                Assert.Equal(SiteDetectResultEnum.Warn, SiteDetectUtil.MobileSiteSupport("www.poor.test").DetectResult);
            }
        }

        [Fact]
        public void GZipEnabledAsksForGZip()
        {
            using (Sites())
            {
                // Only a request whose Accept-Encoding contains gzip gets a compressed answer, and
                // only from the good site. Success therefore depends on GZipEnabled sending that
                // header.
                Assert.Equal(SiteDetectResultEnum.Success, SiteDetectUtil.GZipEnabled("www.good.test").DetectResult);
                Assert.Equal(SiteDetectResultEnum.Warn, SiteDetectUtil.GZipEnabled("www.poor.test").DetectResult);
            }
        }

        [Fact]
        public void BufferEnabledFollowsCacheHeaders()
        {
            using (Sites())
            {
                // The good site sends Cache-Control: max-age=600 on both its plain and its gzip
                // page; the poor site sends none.
                Assert.Equal(SiteDetectResultEnum.Success, SiteDetectUtil.BufferEnabled("www.good.test").DetectResult);
                Assert.Equal(SiteDetectResultEnum.Warn, SiteDetectUtil.BufferEnabled("www.poor.test").DetectResult);
            }
        }

        [Fact]
        public void RequestCountCountsThePageItsSourcesAndLinks()
        {
            using (new TestSite((request, response) => TestSite.Write(response, "<link rel=\"stylesheet\" href=\"a.css\"><script src=\"a.js\"></script>"
                + "<img src=\"1.png\"><img src=\"2.png\" alt=\"2\"><img alt=\"3\" src=\"3.png\"><a href=\"/b\">b</a>")))
            {
                // The expected 6 equals the number of src and href attributes on the page: a.js
                // and three images make four src attributes, and a.css and /b make two href
                // attributes. The third image has its alt before its src.
                Assert.Equal("6", SiteDetectUtil.RequestCount("www.good.test").DetectResultInfo);
            }
        }

        [Fact]
        public void IndexImgAltWarnsWhenAnImageHasNoAlt()
        {
            using (new TestSite((request, response) => TestSite.Write(response, "<a href=\"/\"><img src=\"a.png\" alt=\"A\"></a>")))
            {
                // A page whose only image has alt gives 是, while the poor site's plain page has an
                // image without alt and gives 否.
                Assert.Equal("是", SiteDetectUtil.IndexImgAlt("www.good.test").DetectResultInfo);
            }
            using (Sites())
            {
                Assert.Equal("否", SiteDetectUtil.IndexImgAlt("www.poor.test").DetectResultInfo);
            }
        }

        [Fact]
        public void MovedPermanentlyFollowsTheRootDomainsRedirect()
        {
            using (Sites())
            {
                // The check runs three times on the same site and must give 是 every time, so each
                // repeated scan must still see the 301 from good.test.
                for (int scan = 0; scan < 3; scan++)
                    Assert.Equal("是", SiteDetectUtil.MovedPermanently("www.good.test").DetectResultInfo);
                // poor.test is answered with the plain page instead of a 301, so the result is 否
                // with Warn.
                SiteDetectResult none = SiteDetectUtil.MovedPermanently("www.poor.test");
                Assert.Equal("否", none.DetectResultInfo);
                Assert.Equal(SiteDetectResultEnum.Warn, none.DetectResult);
            }
        }
    }
}
