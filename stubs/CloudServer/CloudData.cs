using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WebServiceLib;

namespace CloudServer
{
    /// <summary>
    /// 云服务替身的数据：data/&lt;域名&gt;/&lt;实体&gt;.xml（DataSet XML），首次读取时载入，修改只保存在内存中
    /// </summary>
    public class CloudData
    {
        /// <summary>
        /// 行的键列（Get的筛选列），不计入ReturnStr
        /// </summary>
        static readonly string[] KeyColumns = { "Id", "Link", "LinkType", "SoftArticleID" };

        readonly string dataDir;
        readonly Dictionary<string, DataSet> entities = new Dictionary<string, DataSet>();

        public CloudData(string dataDir)
        {
            this.dataDir = dataDir;
        }

        /// <summary>
        /// 处理一个请求，应答中先是数据表，最后是Return表（ReturnVal，ReturnStr）
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public DataSet Process(RequestTypeEnum RequestType, DataSet input)
        {
            lock (entities)
            {
                DataRow req = input.Tables[0].Rows[0];
                switch (RequestType)
                {
                    case RequestTypeEnum.CommonProcess:
                        return CommonProcess(req["Domain"].ToString(), req, input);
                    case RequestTypeEnum.GetKeywordsAndProductTitle:
                        return Get(req["Domain"].ToString(), "Keywords", new Dictionary<string, string>());
                    case RequestTypeEnum.GetLinkUnionSite:
                        return Get(req["Domain"].ToString(), "LinkUnionSite", new Dictionary<string, string>());
                    case RequestTypeEnum.SoftLinkReceive:
                        return Get(req["Domain"].ToString(), "Link", new Dictionary<string, string> {
                            { "Link", req["LinkUrl"].ToString() },
                            { "LinkType", req["LinkType"].ToString() } });
                    case RequestTypeEnum.Translate:
                        return Result(new DataSet(), 0, "云服务替身没有翻译服务");
                    default:
                        //登录的序列号验证、域名到期检测、注册和购买：替身一律拒绝
                        return Result(new DataSet(), 0, "云服务替身不提供账户、序列号和购买服务");
                }
            }
        }

        /// <summary>
        /// 通用处理：List、Get、Save、Delete、Audit、Finished
        /// </summary>
        DataSet CommonProcess(string domain, DataRow req, DataSet input)
        {
            string entity = req["Entity"].ToString();
            ProcessCodeType code = (ProcessCodeType)Convert.ToInt32(req["ProcessCode"]);
            if (code == ProcessCodeType.Save && input.Tables.Count < 2)
            {
                return Result(new DataSet(), 0, "云服务替身没有数据库，不能执行SQL");
            }
            if (code == ProcessCodeType.Get)
            {
                //Domain、ProcessCode、Entity之后有值的列为筛选条件，Identity对应行的Id
                Dictionary<string, string> filters = new Dictionary<string, string>();
                for (int i = 3; i < req.Table.Columns.Count; i++)
                {
                    if (req[i].ToString() != string.Empty)
                        filters.Add(req.Table.Columns[i].ColumnName == "Identity" ? "Id" : req.Table.Columns[i].ColumnName, req[i].ToString());
                }
                return Get(domain, entity, filters);
            }
            if (code == ProcessCodeType.Save)
            {
                return Save(domain, entity, input.Tables[1]);
            }

            DataSet ds = Entity(domain, entity);
            if (ds == null || ds.Tables.Count == 0)
            {
                return Result(new DataSet(), 0, "没有此数据：" + entity);
            }
            DataTable table = ds.Tables[0];
            if (code == ProcessCodeType.List)
            {
                int pageIndex = Math.Max(1, Convert.ToInt32(req["PageIndex"]));
                int pageSize = Convert.ToInt32(req["PageSize"]);
                var rows = table.Rows.Cast<DataRow>().Skip((pageIndex - 1) * pageSize).Take(pageSize)
                    .Select(r => new { cell = r.ItemArray.Select(v => v.ToString()).ToArray() });
                return Result(new DataSet(), 1, JsonConvert.SerializeObject(new { total = table.Rows.Count, rows }));
            }

            DataRow row = FindRow(table, req["Identity"].ToString());
            if (row == null)
            {
                return Result(new DataSet(), 0, "没有此记录");
            }
            if (code == ProcessCodeType.Delete)
            {
                table.Rows.Remove(row);
            }
            else if (code == ProcessCodeType.Audit)
            {
                SetValue(row, req["FieldName"].ToString(), req["FieldValue"]);
            }
            else
            {
                SetValue(row, "Finished", true);
            }
            return Result(new DataSet(), 1, row.RowState == DataRowState.Detached ? string.Empty : row["Id"].ToString());
        }

        /// <summary>
        /// 取得实体中符合条件的行；ReturnStr为第一行中键列以外的值，以','连接
        /// </summary>
        DataSet Get(string domain, string entity, Dictionary<string, string> filters)
        {
            DataSet ds = Entity(domain, entity);
            if (ds == null)
            {
                return Result(new DataSet(), 0, "没有此数据：" + entity);
            }
            DataSet answer = new DataSet();
            foreach (DataTable table in ds.Tables)
            {
                DataTable copy = table.Clone();
                foreach (DataRow row in table.Rows)
                {
                    if (filters.All(f => !table.Columns.Contains(f.Key) || row[f.Key].ToString() == f.Value))
                        copy.ImportRow(row);
                }
                answer.Tables.Add(copy);
            }
            if (answer.Tables.Count == 0 || answer.Tables[0].Rows.Count == 0)
            {
                return Result(new DataSet(), 0, "没有此记录");
            }
            DataRow first = answer.Tables[0].Rows[0];
            string values = string.Join(",", answer.Tables[0].Columns.Cast<DataColumn>()
                .Where(c => !KeyColumns.Contains(c.ColumnName)).Select(c => first[c].ToString()));
            return Result(answer, 1, values);
        }

        /// <summary>
        /// 保存：Id为0时以下一个Id新增，否则替换该Id的行；ReturnStr为Id
        /// </summary>
        DataSet Save(string domain, string entity, DataTable values)
        {
            DataSet ds = Entity(domain, entity);
            if (ds == null)
            {
                ds = new DataSet();
                ds.Tables.Add(entity);
                entities[domain + "/" + entity] = ds;
            }
            DataTable table = ds.Tables[0];
            string id = values.Rows[0]["Id"].ToString();
            DataRow row = FindRow(table, id);
            if (row == null)
            {
                if (id == "0")
                {
                    int last = 0;
                    if (table.Columns.Contains("Id"))
                        last = table.Rows.Cast<DataRow>().Select(r => { int n; int.TryParse(r["Id"].ToString(), out n); return n; }).DefaultIfEmpty(0).Max();
                    id = (last + 1).ToString();
                }
                row = table.NewRow();
                table.Rows.Add(row);
            }
            foreach (DataColumn column in values.Columns)
            {
                SetValue(row, column.ColumnName, column.ColumnName == "Id" ? id : values.Rows[0][column]);
            }
            return Result(new DataSet(), 1, id);
        }

        /// <summary>
        /// 设置行的值，没有此列时加一个字符串列
        /// </summary>
        static void SetValue(DataRow row, string column, object value)
        {
            if (!row.Table.Columns.Contains(column))
                row.Table.Columns.Add(column, typeof(string));
            row[column] = value;
        }

        static DataRow FindRow(DataTable table, string id)
        {
            if (!table.Columns.Contains("Id"))
                return null;
            return table.Rows.Cast<DataRow>().FirstOrDefault(r => r["Id"].ToString() == id);
        }

        /// <summary>
        /// 域名的实体数据，没有时为null
        /// </summary>
        DataSet Entity(string domain, string entity)
        {
            string key = domain + "/" + entity;
            DataSet ds;
            if (!entities.TryGetValue(key, out ds))
            {
                string file = Path.Combine(dataDir, domain, entity + ".xml");
                if (!File.Exists(file))
                    return null;
                ds = new DataSet();
                ds.ReadXml(file);
                entities[key] = ds;
            }
            return ds;
        }

        /// <summary>
        /// 在应答的数据表之后加上Return表
        /// </summary>
        static DataSet Result(DataSet answer, int ReturnVal, string ReturnStr)
        {
            DataTable ret = answer.Tables.Add("Return");
            ret.Columns.Add("ReturnVal", typeof(int));
            ret.Columns.Add("ReturnStr", typeof(string));
            ret.Rows.Add(ReturnVal, ReturnStr);
            return answer;
        }
    }
}
