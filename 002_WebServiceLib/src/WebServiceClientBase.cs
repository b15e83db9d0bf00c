/*
 * Base for the web service clients: it builds the standard request table and turns generic list,
 * get, finish, delete, audit, save and execute operations into DataSets passed to
 * DoProcessRequest. Each of these helpers starts from CreateCommonProcessTable, appends its own
 * columns from index 3 onward, and leaves the actual call to subclasses. Those subclasses either
 * override ProcessRequest, which the default DoProcessRequest calls, or override DoProcessRequest
 * itself. The default ProcessRequest throws, and the default DoProcessRequest turns that or any
 * other exception into a result with status -1.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Data;
using System.Web.Services.Protocols;
using System.Net;
using System.Collections.Specialized;

namespace WebServiceLib
{
    /// <summary>
    /// 访问服务端基类
    /// <para>负责提供基础服务</para>
    /// </summary>
    public class WebServiceClientBase
    {
        /// <summary>
        /// 访问服务端密钥
        /// </summary>
        protected const string ServerKey = "{SERVER-KEY-PLACEHOLDER}";

        /// <summary>
        /// 访问服务端密钥，不用下载乱码
        /// </summary>
        protected const string EncServerKey = "{ENC-SERVER-KEY-PLACEHOLDER}";

        /// <summary>
        /// 创建通用命令执行参数表结构
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="ProcessCode"></param>
        /// <param name="Entity"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <param name="Where"></param>
        /// <returns></returns>
        public static System.Data.DataTable CreateCommonProcessTable(string DomainName, ProcessCodeType ProcessCode, string Entity, int PageIndex = 0, int PageSize = 20, string Where = "")
        {
            // The first three columns are always Domain, ProcessCode and Entity; a List request
            // adds PageIndex, PageSize and Where, e.g. page 2 of 20 with filter w gives the row
            // (DomainName, List, Entity, 2, 20, w). Every other code gives a three-column row, so
            // callers can put their own fields at index 3.
            System.Data.DataTable inputTable = new System.Data.DataTable();

            inputTable.Columns.Add("Domain", typeof(string));
            inputTable.Columns.Add("ProcessCode", typeof(int));
            inputTable.Columns.Add("Entity", typeof(string));
            if (ProcessCode == ProcessCodeType.List)
            {
                inputTable.Columns.Add("PageIndex", typeof(int));
                inputTable.Columns.Add("PageSize", typeof(int));
                inputTable.Columns.Add("Where", typeof(string));
                inputTable.Rows.Add(DomainName, ProcessCode, Entity, PageIndex, PageSize, Where);
            }
            else
            {
                inputTable.Rows.Add(DomainName, ProcessCode, Entity);
            }
            // Hands back a copy with the same columns and single row rather than the table built
            // above.
            return inputTable.Copy();
        }

        /// <summary>
        /// 提供请求处理结果
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="inputDataset"></param>
        /// <returns></returns>
        public virtual ServerResult ProcessRequest(RequestTypeEnum RequestType,DataSet inputDataset)
        {
            // Subclasses relying on the default DoProcessRequest must override this; otherwise
            // each request fails with status -1 and a message saying it is not defined yet.
            throw new Exception("尚未定义");
        }

        /// <summary>
        /// 具体进行请求
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="inputDataset"></param>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        protected virtual ServerResult DoProcessRequest(RequestTypeEnum RequestType, DataSet inputDataset, string DomainName)
        {
            // Exceptions from ProcessRequest are caught and reported as ReturnVal -1 with the
            // exception's full type name, a comma and its message.
            ServerResult ret = new ServerResult();
            try
            {
                ret = ProcessRequest(RequestType, inputDataset);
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
        /// 通用列表方法，无默认条件
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        public virtual ServerResult CommonList(string Entity,string DomainName,int PageIndex,int PageSize,string Where)
        {
            DataSet ds = new DataSet();
            // The Where text goes to the service unchanged inside the List request row.
            DataTable dt = CreateCommonProcessTable(DomainName, ProcessCodeType.List, Entity, PageIndex, PageSize, Where);

            ds.Tables.Add(dt);

            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }

        /// <summary>
        /// 通用列表方法，默认无条件
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <returns></returns>
        public virtual ServerResult CommonList(string Entity,string DomainName,int PageIndex,int PageSize)
        {
            // Passes an empty Where, so no filter is sent.
            return CommonList(Entity, DomainName, PageIndex, PageSize, string.Empty);
        }

        /// <summary>
        /// 通用取得方法
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="Identity"></param>
        /// <returns></returns>
        public virtual ServerResult CommonGet(string Entity,string DomainName,string Identity)
        {
            DataSet ds = new DataSet();
            // Get code plus one Identity column, written at index 3 because the Get table has
            // exactly three columns before it.
            DataTable dt = CreateCommonProcessTable(DomainName, ProcessCodeType.Get, Entity);
            dt.Columns.Add("Identity", typeof(string));
            dt.Rows[0][3] = Identity;
            ds.Tables.Add(dt);

            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }

        /// <summary>
        /// 通用完结方法
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="Identity"></param>
        /// <returns></returns>
        public virtual ServerResult CommonFinished(string Entity,string DomainName,object Identity)
        {
            DataSet ds = new DataSet();
            // Same layout as CommonGet but with the Finished code; Identity is an object placed
            // into a string column.
            DataTable dt = CreateCommonProcessTable(DomainName, ProcessCodeType.Finished, Entity);
            dt.Columns.Add("Identity", typeof(string));
            dt.Rows[0][3] = Identity;
            ds.Tables.Add(dt);

            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }

        /// <summary>
        /// 通用删除方法
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="Identity"></param>
        /// <returns></returns>
        public virtual ServerResult CommonDelete(string Entity,string DomainName,object Identity)
        {
            DataSet ds = new DataSet();
            // Same layout as CommonGet but with the Delete code.
            DataTable dt = CreateCommonProcessTable(DomainName, ProcessCodeType.Delete, Entity);
            dt.Columns.Add("Identity", typeof(string));
            dt.Rows[0][3] = Identity;
            ds.Tables.Add(dt);

            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }

        /// <summary>
        /// 通用审核方法
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="Identity"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <returns></returns>
        public virtual ServerResult CommonAudit(string Entity,string DomainName,object Identity,string FieldName,string FieldValue)
        {
            DataSet ds = new DataSet();
            // Audit adds Identity, FieldName and FieldValue, which land at indices 3, 4 and 5 in
            // the order the columns are added.
            DataTable dt = CreateCommonProcessTable(DomainName, ProcessCodeType.Audit, Entity);
            dt.Columns.Add("Identity", typeof(string));
            dt.Columns.Add("FieldName", typeof(string));
            dt.Columns.Add("FieldValue", typeof(string));

            dt.Rows[0][3] = Identity;
            dt.Rows[0][4] = FieldName;
            dt.Rows[0][5] = FieldValue;
            ds.Tables.Add(dt);

            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }


        /// <summary>
        /// 通用保存（增、改）方法
        /// </summary>
        /// <param name="Entity"></param>
        /// <param name="DomainName"></param>
        /// <param name="nvc"></param>
        /// <returns></returns>
        public virtual ServerResult CommonSave(string Entity, string DomainName, NameValueCollection nvc)
        {
            // Works on a copy of nvc so the caller's collection is not changed; when no Id value
            // is present, Id "0" is added.
            NameValueCollection FormValue = new NameValueCollection();
            FormValue.Add(nvc);
            if (FormValue["Id"]==null)
                FormValue.Add("Id", "0");
            DataSet ds = new DataSet();
            // Two tables are sent: the Save process row, then the entity's form values as
            // converted by TableUtil.ConvertToTable.
            ds.Tables.Add(CreateCommonProcessTable(DomainName, ProcessCodeType.Save, Entity));
            ds.Tables.Add(TableUtil.ConvertToTable(Entity, FormValue));
            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }

        /// <summary>
        /// 得到SQL
        /// </summary>
        /// <param name="Sql"></param>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public virtual ServerResult CommonExecute(string Sql, string DomainName)
        {
            DataSet ds = new DataSet();
            // The Sql text goes in the Entity column of a Save request; no separate field carries
            // it.
            ds.Tables.Add(CreateCommonProcessTable(DomainName, ProcessCodeType.Save, Sql));
            
            return DoProcessRequest(RequestTypeEnum.CommonProcess, ds, DomainName);
        }
    }
}
