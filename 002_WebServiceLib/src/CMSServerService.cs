/*
 * Wraps the cloud CMS web service: each static helper packs its arguments into one or more
 * DataTables inside a DataSet, and most send it through the singleton's DoProcessRequest, which
 * zips the DataSet, calls the SOAP proxy from GetServerService and unpacks the reply. Every reply
 * carries a Return table whose row 0 gives the status in column 0, with 1 meaning success, and a
 * message in column 1; errors become status -1 instead of being thrown. A few helpers call the
 * proxy themselves so they can shape Data differently, such as a keyword list or a translated
 * name/value collection. ClientInfo is the flat record GetSiteInfo fills from the reply's optional
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.Specialized;
using WebServiceLib.CMSCloud;
using System.Net;

namespace WebServiceLib
{
    /// <summary>
    /// CMS云服务管理类
    /// </summary>
    public class CMSServerService:WebServiceClientBase
    {
        /// <summary>
        /// Read once from product configuration when the instance is created; GetServerService
        /// reads the same setting again on each call instead of using this field.
        /// </summary>
        public string ServerDomain = Common.ProductConfig.ProductInfo.ServerDomain;
        /// <summary>
        /// 单件
        /// </summary>
        private static CMSServerService Instance = null;

        /// <summary>
        /// 取得CMSServerService服务
        /// </summary>
        /// <returns></returns>
        private static CMSService GetServerService()
        {
            // Turns off the HTTP Expect: 100-continue handshake process-wide, so requests send
            // their body without waiting for an interim reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            //连接到CMS云服务
            CMSService service = new CMSService();
            // The endpoint is rebuilt from configuration on every call: the configured server
            // domain over plain HTTP followed by /CMSService.asmx.
            service.Url = "http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/CMSService.asmx";
            service.CredentialSoapHeaderValue = new CredentialSoapHeader();
            service.CredentialSoapHeaderValue.ValidateKey = StringEncrypt.EncryptString(WebServiceClientBase.EncServerKey);
            
            return service;
        }

        /// <summary>
        /// 单件初始化
        /// </summary>
        /// <returns></returns>
        public static CMSServerService GetInstance()
        {
            // Creates the single instance on the first call; every static helper below reaches
            // DoProcessRequest through it.
            if (CMSServerService.Instance == null)
            {
                CMSServerService.Instance = new CMSServerService();
            }
            return CMSServerService.Instance;
        }

        /// <summary>
        /// 执行进程
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="inputDataset"></param>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        protected override ServerResult DoProcessRequest(RequestTypeEnum RequestType, DataSet inputDataset, string DomainName)
        {
            // Overrides the base version to call the service itself, so the base ProcessRequest,
            // which only throws, is never reached for this class. The reply DataSet is kept whole
            // in Data. Error text is the exception's full type name, a comma and its message, e.g.
            // "System.Net.WebException,<message>".
            ServerResult ret = new ServerResult();

            try
            {
                System.Data.DataSet OutputSet = inputDataset;

                using (CMSService service = GetServerService())
                {
                    byte[] r = service.ProcessRequest((int)RequestType, DataSetUtil.GetZipBytesByDataSet(OutputSet), ServerKey);

                    OutputSet = DataSetUtil.GetDataSetByZipBytes(r);
                    ret.ReturnVal = Convert.ToInt32(OutputSet.Tables["Return"].Rows[0][0]);
                    ret.ReturnStr = OutputSet.Tables["Return"].Rows[0][1].ToString();
                    ret.Data = OutputSet;
                }
                return ret;
            }
            catch (WebException ex)
            {
                ret.SetServerResult(-1, ex.GetType() + "," + ex.Message);
            }
            catch (Exception ex)
            {
                ret.SetServerResult(-1, ex.GetType() + "," + ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// 取得软件文章
        /// </summary>
        /// <param name="SoftArticleID"></param>
        /// <returns></returns>
        public static ServerResult GetSoftArticle(string DomainName,string SoftArticleID)
        {
            DataSet ds = new DataSet();
            // Get request for entity "SoftArticle"; the extra SoftArticleID column sits at index
            // 3, right after Domain, ProcessCode and Entity, which is why the row is written by
            // position.
            DataTable dt = WebServiceClientBase.CreateCommonProcessTable(DomainName, ProcessCodeType.Get, "SoftArticle");
            dt.Columns.Add("SoftArticleID", typeof(int));
            dt.Rows[0][3] = SoftArticleID;
            ds.Tables.Add(dt);
            return GetInstance().DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);

        }

        /// <summary>
        /// 云定时任务
        /// </summary>
        /// <param name="CloudDomain"></param>
        /// <returns></returns>
        public static ServerResult TimerTask(string CloudDomain)
        {
            DataSet ds = new DataSet();
            // A bare Get request with entity "TimerTask" and no extra columns; the reply comes
            // back unchanged.
            DataTable dt = WebServiceClientBase.CreateCommonProcessTable(CloudDomain, ProcessCodeType.Get, "TimerTask");
            ds.Tables.Add(dt);
            //返回值
            return GetInstance().DoProcessRequest(RequestTypeEnum.CommonProcess, ds, CloudDomain);
        }

        /// <summary>
        /// 取得云数据
        /// </summary>
        /// <param name="CloudDomain"></param>
        /// <returns></returns>
        public static ServerResult CommonGet(string CloudDomain, string EntityName)
        {
            // This static two-argument form is separate from the base instance CommonGet(Entity,
            // DomainName, Identity): it sends no Identity column, only Domain, ProcessCode and
            // Entity.
            DataSet ds = new DataSet();
            DataTable dt = WebServiceClientBase.CreateCommonProcessTable(CloudDomain, ProcessCodeType.Get, EntityName);
            ds.Tables.Add(dt);
            //返回值
            return GetInstance().DoProcessRequest(RequestTypeEnum.CommonProcess, ds, CloudDomain);
        }

        /// <summary>
        /// 取得云数据表
        /// </summary>
        /// <param name="CloudDomain"></param>
        /// <param name="EntityName"></param>
        /// <returns></returns>
        public static ServerResult CommonList(string CloudDomain, string EntityName)
        {
            DataSet ds = new DataSet();
            // Relies on the helper's defaults, so the request asks for page 0 with 20 rows and an
            // empty Where.
            DataTable dt = WebServiceClientBase.CreateCommonProcessTable(CloudDomain, ProcessCodeType.List, EntityName);
            ds.Tables.Add(dt);
            //返回值
            return GetInstance().DoProcessRequest(RequestTypeEnum.CommonProcess, ds, CloudDomain);
        }

        /// <summary>
        /// 得到序列号
        /// </summary>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public static ServerResult GetSerialNumber(string DomainName)
        {
            DataSet ds = new DataSet();
            // The table has only a Domain column and no name; the SerialNumber request type alone
            // tells the service what to do.
            DataTable dt = new DataTable();
            dt.Columns.Add("Domain", typeof(string));
            dt.Rows.Add(DomainName);
            ds.Tables.Add(dt);
            return GetInstance().DoProcessRequest(RequestTypeEnum.SerialNumber, ds, DomainName);
        }

        /// <summary>
        /// 新客户注册
        /// </summary>
        /// <param name="ClientName">客户名</param>
        /// <param name="DomainName">域名</param>
        /// <param name="Contactor">联系人</param>
        /// <param name="PhoneNumber">联系电话</param>
        /// <param name="PurchaseYear">购买年数</param>
        /// <param name="PurchaseType">产品类型</param>
        /// <param name="ProductName">产品名</param>
        /// <returns></returns>
        public static ServerResult Register(string ClientName, string DomainName, string Contactor, string PhoneNumber, int PurchaseYear, int PurchaseType, string ProductName = "EVSAREL")
        {
            // Sends two named tables, "Site" with the client details and product name and
            // "Purchase" with years and type; their columns take the default string type.
            // ProductName falls back to its fixed default when the caller omits it.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("Site");
            DataTable dt2 = new DataTable("Purchase");
            dt.Columns.Add("ClientName");
            dt.Columns.Add("DomainName");
            dt.Columns.Add("Contactor");
            dt.Columns.Add("PhoneNumber");
            dt.Columns.Add("ProductName");
            dt2.Columns.Add("PurchaseYear");
            dt2.Columns.Add("PurchaseType");
            dt.Rows.Add(ClientName, DomainName, Contactor, PhoneNumber, ProductName);
            dt2.Rows.Add(PurchaseYear, PurchaseType);

            ds.Tables.Add(dt);
            ds.Tables.Add(dt2);
            return GetInstance().DoProcessRequest(RequestTypeEnum.RegisterClient, ds, DomainName);
        }          

        /// <summary>
        /// 取得客户先关基础信息
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="siteInfo"></param>
        /// <returns></returns>
        public static ServerResult GetSiteInfo(string DomainName, out ClientInfo siteInfo)
        {
            ServerResult ret = new ServerResult();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Domain", typeof(string));
            dt.Rows.Add(DomainName);
            ds.Tables.Add(dt);
            // siteInfo stays null whenever the status is not 1, and is a new object whenever it is
            // 1, so a null siteInfo always goes with a failed ReturnVal.
            siteInfo = null;
            ret = GetInstance().DoProcessRequest(RequestTypeEnum.GetSiteInfo, ds, DomainName);
            if (ret.ReturnVal == 1)
            {
                siteInfo = new ClientInfo();
                ds = ret.Data as DataSet;
                // Each part of the reply is optional and read from row 0 only when its table is
                // present; absent tables leave the matching properties at their defaults.
                if (ds.Tables.Contains("Client"))
                {
                    siteInfo.ClientName = ds.Tables["Client"].Rows[0]["ClientName"].ToString();
                    siteInfo.DomainName = ds.Tables["Client"].Rows[0]["DomainName"].ToString();
                    siteInfo.SerialNumber = ds.Tables["Client"].Rows[0]["SerialNumber"].ToString();
                    siteInfo.Contactor = ds.Tables["Client"].Rows[0]["Contactor"].ToString();
                    siteInfo.RegisterDate = Convert.ToDateTime(ds.Tables["Client"].Rows[0]["RegisterDate"]);
                    siteInfo.IsLinkUnion = Convert.ToBoolean(ds.Tables["Client"].Rows[0]["IsLinkUnion"]);
                }
                if (ds.Tables.Contains("Purchase"))
                {
                    // Purchase is read by position: column 0 fills PurchaseYear, column 1
                    // UnPurchaseYear, and column 2 PurchaseType when the table has at least three
                    // columns; a two-column table gives PurchaseType 1.
                    siteInfo.PurchaseYear = Convert.ToInt32(ds.Tables["Purchase"].Rows[0][0]);
                    siteInfo.UnPurchaseYear = Convert.ToInt32(ds.Tables["Purchase"].Rows[0][1]);
                    if (ds.Tables["Purchase"].Columns.Count >= 3)
                        siteInfo.PurchaseType = Convert.ToInt32(ds.Tables["Purchase"].Rows[0][2]);
                    else
                        siteInfo.PurchaseType = 1;
                }
                if (ds.Tables.Contains("Message"))
                {
                    siteInfo.UnreadCount = Convert.ToInt32(ds.Tables["Message"].Rows[0][0]);
                }
                // Synced records whether a SyncLog table came back; RecordCount and SyncDate are
                // set only in that case.
                if (ds.Tables.Contains("SyncLog"))
                {
                    siteInfo.RecordCount = Convert.ToInt32(ds.Tables["SyncLog"].Rows[0]["RecordCount"]);
                    siteInfo.SyncDate = Convert.ToDateTime(ds.Tables["SyncLog"].Rows[0]["SyncDate"]);
                    siteInfo.Synced = true;
                }
                else
                {
                    siteInfo.Synced = false;
                }
                return ret;
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// 验证域名是否已经被占用
        /// </summary>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public static ServerResult SiteValid(string DomainName)
        {
            ServerResult ret = new ServerResult();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Domain", typeof(string));
            dt.Rows.Add(DomainName);
            ds.Tables.Add(dt);
            // The answer is carried entirely in the ReturnVal and ReturnStr of the returned
            // result; only the Domain row is sent.
            return GetInstance().DoProcessRequest(RequestTypeEnum.SiteValid, ds, DomainName);
        }

        /// <summary>
        /// 购买
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="PurchaseYear"></param>
        /// <param name="PurchaseType"></param>
        /// <returns></returns>
        public static ServerResult PurchaseClient(string DomainName, int PurchaseYear, int PurchaseType)
        {
            ServerResult ret = new ServerResult();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Domain", typeof(string));
            dt.Columns.Add("PurchaseYear", typeof(int));
            dt.Columns.Add("PurchaseType", typeof(int));
            // Unlike Register, the columns here are typed, and domain, years and type share one
            // row of a single unnamed table.
            dt.Rows.Add(DomainName, PurchaseYear, PurchaseType);
            ds.Tables.Add(dt);
            return GetInstance().DoProcessRequest(RequestTypeEnum.PurchaseClient, ds, DomainName);
        }        

        /// <summary>
        /// 取得关键字和产品名称
        /// </summary>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public static ServerResult GetKeywordsAndProductTitle(string DomainName)
        {
            // Calls the proxy directly instead of DoProcessRequest so that Data can hold a
            // List<string> built from the first column of each Keywords row rather than the
            // DataSet; when no Keywords table comes back, Data is left unset.
            ServerResult ret = new ServerResult();
            // This proxy is created with new rather than GetServerService, so the configured Url
            // and credential header are not set on it.
            using (CMSService service = new CMSService())
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable("Domain");
                dt.Columns.Add("Domain", typeof(string));
                dt.Rows.Add(DomainName);
                ds.Tables.Add(dt);

                try
                {
                    byte[] r = service.ProcessRequest((int)RequestTypeEnum.GetKeywordsAndProductTitle, DataSetUtil.GetZipBytesByDataSet(ds), ServerKey);

                    ds = DataSetUtil.GetDataSetByZipBytes(r);
                    ret.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                    ret.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                    if (ds.Tables.Contains("Keywords"))
                    {
                        List<string> keys = new List<string>();
                        foreach (DataRow dr in ds.Tables["Keywords"].Rows)
                        {
                            keys.Add(dr[0].ToString());
                        }
                        ret.Data = keys;
                    }                    
                }
                catch (Exception E)
                {
                    // Any failure gives status -1 and a fixed message saying the cloud service
                    // cannot be reached for now and to retry, followed by the exception message.
                    ret.SetServerResult(-1, "云服务暂时不能访问，请稍候重试！" + E.Message);
                }
                return ret;
            }
        }

        /// <summary>
        /// 翻译
        /// </summary>
        /// <param name="DomainName">域名</param>
        /// <param name="Source">要翻译的原文:原文名为Key</param>
        /// <param name="To">目标语言</param>
        /// <param name="TanslateResult">翻译的结果</param>
        /// <returns></returns>
        public static ServerResult Translate(string DomainName, NameValueCollection Source, string To, out NameValueCollection TanslateResult)
        {
            // TanslateResult is always a new collection, left empty unless a successful reply
            // fills it; an empty Source skips the call and only sets ReturnStr to a message saying
            // there is no input data.
            ServerResult ret = new ServerResult();
            TanslateResult = new NameValueCollection();

            if (Source.Count > 0)
            {
                using (CMSService service = new CMSService())
                {
                    DataSet ds = new DataSet();
                    DataTable dt = new DataTable("Domain");
                    DataTable dtSource = new DataTable("Source");
                    dt.Columns.Add("Domain", typeof(string));
                    dt.Columns.Add("To", typeof(string));
                    dt.Rows.Add(DomainName, To);
                    ds.Tables.Add(dt);
                    // Source becomes one table row: each key is a column and CopyTo puts each
                    // key's value in the same order, e.g. {Title: "Hello", Body: "World"} gives
                    // columns Title, Body and the row ("Hello", "World"). A key with several
                    // values is copied as one comma-joined string.
                    object[] valArr = new object[Source.Count];
                    Source.CopyTo(valArr, 0);
                    foreach (string key in Source.AllKeys)
                    {
                        dtSource.Columns.Add(key, typeof(string));
                    }
                    Source.CopyTo(valArr, 0);
                    dtSource.Rows.Add(valArr);
                    ds.Tables.Add(dtSource);
                    try
                    {
                        byte[] r = service.ProcessRequest((int)RequestTypeEnum.Translate, DataSetUtil.GetZipBytesByDataSet(ds), ServerKey);

                        ds = DataSetUtil.GetDataSetByZipBytes(r);
                        ret.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                        ret.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                        // Results are read only on status 1, from row 0 of TranslateResult, one
                        // name/value pair per column.
                        if (ret.ReturnVal == 1 && ds.Tables.Contains("TranslateResult"))
                        {
                            foreach (DataColumn dc in ds.Tables["TranslateResult"].Columns)
                            {
                                TanslateResult.Add(dc.ColumnName, ds.Tables["TranslateResult"].Rows[0][dc].ToString());
                            }
                        }
                    }
                    catch (Exception E)
                    {
                        ret.SetServerResult(-1, "云服务暂时不能访问，请稍候重试！" + E.Message);
                    }

                }
            }
            else
            {
                ret.ReturnStr = "没有输入数据";
            }
            return ret;
        }

        /// <summary>
        /// 取得链接联盟站点
        /// </summary>
        /// <param name="LinkUnionServerDomain"></param>
        /// <returns></returns>
        public static ServerResult GetLinkUnionSite(string LinkUnionServerDomain)
        {
            // Supplies a fixed cloud domain as the second argument.
            return GetLinkUnionSite(LinkUnionServerDomain, "cloud.belvidex.com");
        }

        /// <summary>
        /// 取得链接联盟站点
        /// </summary>
        /// <param name="CloudDomain"></param>
        /// <param name="LinkUnionServerDomain"></param>
        /// <returns></returns>
        public static ServerResult GetLinkUnionSite(string LinkUnionServerDomain, string CloudDomain)
        {
            // Only LinkUnionServerDomain is sent, as the single Domain row, over the configured
            // endpoint from GetServerService; Data holds the reply DataSet only on status 1.
            ServerResult ret = new ServerResult();
            using (CMSService service = GetServerService())
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable("Domain");
                dt.Columns.Add("Domain", typeof(string));
                dt.Rows.Add(LinkUnionServerDomain);
                ds.Tables.Add(dt);

                try
                {
                    byte[] r = service.ProcessRequest((int)RequestTypeEnum.GetLinkUnionSite, DataSetUtil.GetZipBytesByDataSet(ds), ServerKey);

                    ds = DataSetUtil.GetDataSetByZipBytes(r);
                    ret.ReturnVal = Convert.ToInt32(ds.Tables["Return"].Rows[0][0]);
                    ret.ReturnStr = ds.Tables["Return"].Rows[0][1].ToString();
                    if (ret.ReturnVal == 1)
                    {
                        ret.Data = ds;
                    }
                }
                catch (Exception E)
                {
                    ret.SetServerResult(-1, "云服务暂时不能访问，请稍候重试！" + E.Message);
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// 站点信息
    /// </summary>
    public sealed class ClientInfo
    {
        /// <summary>
        /// 客户名
        /// </summary>
        public string ClientName
        {
            // Filled by GetSiteInfo from row 0 of the Client table; the other Client fields follow
            // the same rule.
            get;
            set;
        }

        /// <summary>
        /// 域名
        /// </summary>
        public string DomainName
        {
            get;
            set;
        }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Contactor
        {
            get;
            set;
        }

        /// <summary>
        /// 注册日期
        /// </summary>
        public DateTime RegisterDate
        {
            get;
            set;
        }

        /// <summary>
        /// 友链类型
        /// </summary>
        public bool IsLinkUnion
        {
            get;
            set;
        }

        /// <summary>
        /// 剩余年数
        /// </summary>
        public int PurchaseYear
        {
            // Set from column 0 of the Purchase table.
            get;
            set;
        }

        /// <summary>
        /// 已经使用年数
        /// </summary>
        public int UnPurchaseYear
        {
            // Set from column 1 of the Purchase table.
            get;
            set;
        }

        /// <summary>
        /// 购买类型
        /// </summary>
        public int PurchaseType
        {
            // Column 2 of the Purchase table, or 1 when that table has fewer than three columns.
            get;
            set;
        }

        /// <summary>
        /// 未读消息数
        /// </summary>
        public int UnreadCount
        {
            // Row 0, column 0 of the Message table, if the reply had one.
            get;
            set;
        }

        /// <summary>
        /// 同步日志
        /// </summary>
        public bool Synced
        {
            // True only when the reply had a SyncLog table; RecordCount and SyncDate are
            // meaningful in that case alone.
            get;
            set;
        }

        /// <summary>
        /// 记录数
        /// </summary>
        public int RecordCount
        {
            get;
            set;
        }

        /// <summary>
        /// 同步日期
        /// </summary>
        public DateTime SyncDate
        {
            get;
            set;
        }
    }
}
