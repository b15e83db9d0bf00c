/*
 * Fetches link text from the link union web service for a site and link URL, and wraps that
 * service's generic request call for the shared client base. Each call builds a fresh SOAP proxy
 * through GetLinkUnionService, packs request tables into a DataSet sent as zip bytes, and reads
 * the reply's Return table. In that table, row 0 holds the status code in column 0 and a message
 * or payload string in column 1. GetLinks puts two caches over the remote call: the ASP.NET cache
 * entry per link, and the static LinkDict, which keeps the last good text for each link and is
 * read whenever the service fails or returns nothing. Instance calls such as the base CommonGet
 * reach the service through the ProcessRequest override here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WebServiceLib.LUClient;
using System.Net;
using System.Web;

namespace WebServiceLib
{
    /// <summary>
    /// CMSLinkUnionService的连接管理器（负责连接LinkUnion服务）
    /// </summary>
    public sealed class CMSLinkUnionService:WebServiceClientBase
    {
        /// <summary>
        /// 单件
        /// </summary>
        private static CMSLinkUnionService Instance = null;

        /// <summary>
        /// 创建与LinkUnion的连接类
        /// </summary>
        /// <returns></returns>
        private static LinkUnionService GetLinkUnionService()
        {
            // Turns off the HTTP Expect: 100-continue handshake for the whole process, so each
            // SOAP POST sends its body at once instead of waiting for an interim reply from the
            // server.
            System.Net.ServicePointManager.Expect100Continue = false;
            //连接到LinkUnion
            LinkUnionService service = new LinkUnionService();
            service.Url = "http://link.lanvelia.com/Service/LinkUnionService.asmx";
            service.CredentialSoapHeaderValue = new CredentialSoapHeader();
            // The header carries the encrypted form of EncServerKey, while ServerKey itself
            // travels separately as the last argument of every ProcessRequest call.
            service.CredentialSoapHeaderValue.ValidateKey = StringEncrypt.EncryptString(WebServiceClientBase.EncServerKey);
            return service;
        }

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <returns></returns>
        public static CMSLinkUnionService GetInstance()
        {
            // Creates the shared instance on the first call and returns the same object
            // afterwards; static helpers such as GetLinkStatInfo reach the instance-level base API
            // through it.
            if (CMSLinkUnionService.Instance == null)
            {
                CMSLinkUnionService.Instance = new CMSLinkUnionService();
            }
            return CMSLinkUnionService.Instance;
        }

        /// <summary>
        /// LinkUnion链接管理器的链接集（必须缓存起来以防链接不上时返回空字符串）
        /// <para>多个请求同时使用，读写时锁定</para>
        /// </summary>
        private static readonly Dictionary<string, string> LinkDict = new Dictionary<string, string>();

        #region 取得链接相关


        /// <summary>
        /// （优先使用站点缓存）取得链接管理平台的链接
        /// <para>必须是因为访问过导航站</para>
        /// <para>否则会返回空</para>
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="LinkUrl"></param>
        /// <returns></returns>
        public static string GetLinks(string DomainName, string LinkUrl)
        {
            // The service is only asked when there is no HTTP context, or the cache has no entry
            // or an empty string under "LinkUnion_" plus LinkUrl; otherwise the cached text is
            // returned at once, e.g. LinkUrl "/a" is read from key "LinkUnion_/a".
            string TextString = string.Empty;

            //取得缓存
            if (HttpContext.Current == null||HttpContext.Current.Cache["LinkUnion_" + LinkUrl] == null || HttpContext.Current.Cache["LinkUnion_" + LinkUrl].ToString() == string.Empty)
            {
                ServerResult result = new ServerResult();

                //返回值
                using (LinkUnionService service = GetLinkUnionService())
                {

                    // Get request for entity "Link": the helper supplies Domain, ProcessCode and
                    // Entity, then an extra Link column holds LinkUrl in the single row.
                    DataTable dt = WebServiceClientBase.CreateCommonProcessTable(DomainName, ProcessCodeType.Get, "Link");
                    dt.Columns.Add("Link", typeof(string));
                    dt.Rows[0]["Link"] = LinkUrl;
                    DataSet ds = new DataSet();

                    ds.Tables.Add(dt);
                    try
                    {
                        // The request DataSet is zipped to bytes and sent with the numeric request
                        // type and ServerKey; the zipped reply is unpacked back into a DataSet.
                        byte[] ret = service.ProcessRequest((int)RequestTypeEnum.CommonProcess, DataSetUtil.GetZipBytesByDataSet(ds), ServerKey);

                        ds = DataSetUtil.GetDataSetByZipBytes(ret);
                        result.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                        result.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                        result.Data = null;
                    }
                    catch (WebException ex)
                    {
                        // Network and any other errors become ReturnVal -1 with the exception
                        // message, so the code below treats them like any failed reply and falls
                        // back to LinkDict.
                        result.SetServerResult(-1, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        result.SetServerResult(-1, ex.Message);
                    }

                    // Only status 1 counts as success, and a status 1 with empty text is handled
                    // like a failure below, so empty text never replaces a stored link.
                    if (result.ReturnVal == 1)//连接成功
                    {
                        TextString = result.ReturnStr;
                    }
                    else
                    {
                        TextString = string.Empty;
                    }
                }

                // On failure the last good text for this LinkUrl comes from LinkDict if one was
                // stored; otherwise the result is the empty string.
                if (TextString == string.Empty)
                {
                    lock (LinkDict)
                    {
                        if (LinkDict.ContainsKey(LinkUrl))
                        {
                            TextString = LinkDict[LinkUrl];
                        }
                    }
                    if (TextString == null || TextString == string.Empty)
                    {
                        TextString = string.Empty;
                    }
                }
                else
                {
                    lock (LinkDict)
                    {
                        // Remove then Add replaces any earlier value for the same LinkUrl without
                        // a duplicate-key exception; the lock keeps concurrent requests from
                        // touching the dictionary mid-update.
                        LinkDict.Remove(LinkUrl);
                        LinkDict.Add(LinkUrl, TextString);
                    }

                    //缓存一天
                    if (HttpContext.Current != null)
                    {
                        // Stored with no absolute expiry and a one-day sliding expiry, so the
                        // entry stays until it goes a full day without being read.
                        HttpContext.Current.Cache.Insert("LinkUnion_" + LinkUrl, TextString, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(1, 0, 0, 0));
                    }
                    
                }

            }
            else
            {
                TextString = HttpContext.Current.Cache["LinkUnion_" + LinkUrl].ToString();
            }

            return TextString;
        }
        #endregion


        #region 通用API包装方法

        /// <summary>
        /// 具体进行请求
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="inputDataset"></param>
        /// <returns></returns>
        public override ServerResult ProcessRequest(RequestTypeEnum RequestType, DataSet inputDataset)
        {
            // Unlike GetLinks, the whole reply DataSet is kept in Data so callers can read tables
            // beyond Return; any exception comes back as ReturnVal -1 with its message.
            using (LinkUnionService service = GetLinkUnionService())
            {
                ServerResult sr = new ServerResult();

                try
                {
                    byte[] ret = service.ProcessRequest((int)RequestType, DataSetUtil.GetZipBytesByDataSet(inputDataset), ServerKey);

                    DataSet ds = DataSetUtil.GetDataSetByZipBytes(ret);
                    sr.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                    sr.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                    sr.Data = ds;

                    return sr;
                }
                catch (WebException ex)
                {
                    sr.SetServerResult(-1, ex.Message);
                }
                catch (Exception ex)
                {
                    sr.SetServerResult(-1, ex.Message);
                }
                return sr;
            }
         }
        #endregion

        /// <summary>
        /// 取得站点导航站的来访统计信息
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="StatInfo"></param>
        /// <returns></returns>
        public static bool GetLinkStatInfo(string DomainName, out string[] StatInfo)
        {

            // StatInfo starts as four null slots and stays so on failure; on success it becomes
            // the comma-split ReturnStr, whose length follows the reply, e.g. "12,5,0,3" gives
            // four items and "12,5" only two.
            StatInfo = new string[4];
            // Goes through the base CommonGet with entity "LinkStat" and an empty Identity, which
            // reaches the service via DoProcessRequest and the ProcessRequest override above.
            ServerResult ret = CMSLinkUnionService.GetInstance().CommonGet("LinkStat", DomainName, string.Empty);
            if (ret.ReturnVal == 1)
            {
                string StatString = ret.ReturnStr;
                StatInfo = StatString.Split(new char[] { ',' });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a SoftLinkReceive request and reads the reply like GetLinks, but never reads the
        /// ASP.NET cache and never writes LinkDict, so a good result here is not kept for later
        /// fallback.
        /// </summary>
        public static string GetLinksImmediate(string DomainName, string LinkUrl, int LinkType)
        {
            string TextString = string.Empty;

            ServerResult result = new ServerResult();

            //返回值
            using (LinkUnionService service = new LinkUnionService())
            {
                // The proxy on this path is created with new rather than through
                // GetLinkUnionService, so the Url and credential header set there are not applied
                // to it.
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt.Columns.Add("Domain", typeof(string));
                dt.Columns.Add("LinkUrl", typeof(string));
                dt.Columns.Add("LinkType", typeof(int));
                // One row of Domain, LinkUrl and LinkType, in column order; LinkType is the only
                // typed integer field.
                dt.Rows.Add(DomainName, LinkUrl, LinkType);
                ds.Tables.Add(dt);

                try
                {
                    byte[] ret = service.ProcessRequest((int)RequestTypeEnum.SoftLinkReceive, DataSetUtil.GetZipBytesByDataSet(ds), ServerKey);

                    ds = DataSetUtil.GetDataSetByZipBytes(ret);
                    result.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                    result.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                    result.Data = null;
                }
                catch (WebException ex)
                {
                    result.SetServerResult(-1, ex.Message);
                }
                catch (Exception ex)
                {
                    result.SetServerResult(-1, ex.Message);
                }

                if (result.ReturnVal == 1)//连接成功
                {
                    TextString = result.ReturnStr;
                }
                else
                {
                    TextString = string.Empty;
                }
            }

            // An empty reply falls back to the last text GetLinks stored in LinkDict for the same
            // LinkUrl.
            if (TextString == string.Empty)
            {
                lock (LinkDict)
                {
                    if (LinkDict.ContainsKey(LinkUrl))
                    {
                        TextString = LinkDict[LinkUrl];
                    }
                }
                if (TextString == null || TextString == string.Empty)
                {
                    TextString = string.Empty;
                }
            }

            return TextString;
        }
    }
}
