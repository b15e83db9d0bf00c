/*
 * Runs the program's cloud client calls from WebServiceLib against a local CloudServer that reads
 * the data folder next to the test binaries. Each test opens its own Cloud in a using block, so
 * the server and the proxy setting pointing at it last only for that test. The tests check the
 * table shapes, row counts and value types that the callers read, plus how refusals, saves and a
 * stopped service come back.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using EVSAREL.Util;
using Newtonsoft.Json;
using WebServiceLib;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each job's cloud reads, through WebServiceLib as the program calls it, against the stand-in.
    /// </summary>
    public class CloudTests
    {
        /// <summary>
        /// This fails the test unless the call returned 1, then gives the first table of the
        /// returned DataSet. A refused or failed call therefore shows up as this assertion instead
        /// of as a cast error.
        /// </summary>
        static DataTable First(ServerResult result)
        {
            Assert.Equal(1, result.ReturnVal);
            return ((DataSet)result.Data).Tables[0];
        }

        [Fact]
        public void EffectCenterReadsMaintainSoftArticleAndHangWang()
        {
            using (new Cloud())
            {
                // Both tables are read the same way: columns 0 and 1 as integers and column 2 as a
                // date. The conversions throw, and so fail the test, if the data holds anything
                // else.
                foreach (DataTable table in new[] {
                    First(CMSClientService.CommonGet(Cloud.Domain, "MaintainInfo")),
                    First(CMSServerService.CommonGet(Cloud.Domain, "SoftArticlePubStat")) })
                {
                    Convert.ToInt32(table.Rows[0][0]);
                    Convert.ToInt32(table.Rows[0][1]);
                    Convert.ToDateTime(table.Rows[0][2]);
                }
                // HangWang only needs at least one row; its columns are not checked.
                Assert.True(First(CMSServerService.CommonGet(Cloud.Domain, "HangWang")).Rows.Count > 0);
            }
        }

        [Fact]
        public void ClientInfoReadsDetectSiteAndLinkStats()
        {
            using (new Cloud())
            {
                DataSet data = (DataSet)CMSClientService.DetectSite(Cloud.Domain).Data;
                // ArticleProduct must list Article then Product in its first two rows. The second
                // column of KeywordDensity must convert to a double.
                Assert.Equal(new[] { "Article", "Product" }, new[] { data.Tables["ArticleProduct"].Rows[0][0], data.Tables["ArticleProduct"].Rows[1][0] });
                Assert.Equal(3, data.Tables["KeywordDensity"].Rows.Count);
                Convert.ToDouble(data.Tables["KeywordDensity"].Rows[0][1]);

                string[] stat;
                // The link union service reports success and fills exactly four statistics
                // strings.
                Assert.True(CMSLinkUnionService.GetLinkStatInfo(Cloud.Domain, out stat));
                Assert.Equal(4, stat.Length);
            }
        }

        [Fact]
        public void KeywordOrderReadsKeywordsAreasAndProducts()
        {
            using (new Cloud())
            {
                DataSet data = (DataSet)CMSClientService.GetKeywords(Cloud.Domain).Data;
                // The checks go by position: Keywords row 1 must contain a comma, Area must hold
                // exactly two rows, and Products row 1, column 1 must convert to 1.
                Assert.Contains(",", data.Tables["Keywords"].Rows[1][0].ToString());
                Assert.Equal(2, data.Tables["Area"].Rows.Count);
                Assert.Equal(1, Convert.ToInt32(data.Tables["Products"].Rows[1][1]));
            }
        }

        [Fact]
        public void MessageListParsesIntoSixCellRows()
        {
            using (new Cloud())
            {
                // The list comes back as JSON text in ReturnStr instead of as a DataSet. The
                // sample data holds two messages, and each row must deserialise with six cells.
                ServerResult result = CMSServerService.GetInstance().CommonList("Message", Cloud.Domain, 1, 100000);
                GridJson messages = JsonConvert.DeserializeObject<GridJson>(result.ReturnStr);
                Assert.Equal(2, messages.total);
                Assert.All(messages.rows, row => Assert.Equal(6, row.cell.Length));
            }
        }

        [Fact]
        public void LoginAndRegisterAreRefused()
        {
            using (new Cloud())
            {
                ClientInfo siteInfo;
                // Both refusals come back as ReturnVal 0, not the -1 that a failed connection
                // gives, so the client sees them as answers from the server.
                Assert.Equal(0, CMSServerService.GetSiteInfo(Cloud.Domain, out siteInfo).ReturnVal);
                Assert.Null(siteInfo);
                ServerResult registered = CMSServerService.Register("客户", Cloud.Domain, "王先生", "010-12345678", 1, 1);
                Assert.Equal(0, registered.ReturnVal);
                Assert.Contains("替身", registered.ReturnStr);
            }
        }

        [Fact]
        public void SavedEntityIsFoundThenDeleted()
        {
            using (new Cloud())
            {
                CMSServerService cloud = CMSServerService.GetInstance();
                ServerResult saved = cloud.CommonSave("Message", Cloud.Domain, new NameValueCollection { { "Contactor", "王先生" } });
                // With the two sample messages, the new row gets id 3, returned as text. That id
                // is then used for a get, a delete and a second get, which must give 0 once the
                // row is gone. Each test builds its own CloudServer and CloudData, so saves from
                // other tests do not shift this id.
                Assert.Equal("3", saved.ReturnStr);

                Assert.Contains("王先生", cloud.CommonGet("Message", Cloud.Domain, saved.ReturnStr).ReturnStr);
                Assert.Equal(1, cloud.CommonDelete("Message", Cloud.Domain, saved.ReturnStr).ReturnVal);
                Assert.Equal(0, cloud.CommonGet("Message", Cloud.Domain, saved.ReturnStr).ReturnVal);
            }
        }

        [Fact]
        public void GetLinksKeepsTheLinksOnceTheServiceStopsAnswering()
        {
            string links;
            using (new Cloud())
            {
                // The second call comes after Dispose has stopped the server while the proxy still
                // points at its port. The test requires it to return the same text, so the client
                // must keep the links it already got instead of failing.
                links = CMSLinkUnionService.GetLinks(Cloud.Domain, "http://www.example.com/");
                Assert.StartsWith("<a href=", links);
            }
            Assert.Equal(links, CMSLinkUnionService.GetLinks(Cloud.Domain, "http://www.example.com/"));
        }
    }
}
