/*
 * Creates one detached row first, then adds a string column per key and fills the row as it goes,
 * and attaches the row once at the end.
 */
using System.Collections.Specialized;
using System.Data;

namespace WebServiceLib
{
    /// <summary>
    /// 数据表工具
    /// </summary>
    public static class TableUtil
    {
        /// <summary>
        /// 将键值集合转为一行的数据表，每个键一列
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="nvc"></param>
        /// <returns></returns>
        public static DataTable ConvertToTable(string TableName, NameValueCollection nvc)
        {
            DataTable dt = new DataTable(TableName);
            DataRow dr = dt.NewRow();
            foreach (string key in nvc.AllKeys)
            {
                dt.Columns.Add(key, typeof(string));
                // A key with several values gives them comma-joined, e.g. 1 and 2 become "1,2".
                dr[key] = nvc[key];
            }
            dt.Rows.Add(dr);
            return dt;
        }
    }
}
