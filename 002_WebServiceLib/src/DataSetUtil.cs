/*
 * The two methods are inverses. Writing the schema with the data lets the reader rebuild table
 * names, columns and column types without knowing them in advance.
 */
using System.Data;
using System.IO;
using System.IO.Compression;

namespace WebServiceLib
{
    /// <summary>
    /// 请求和应答的数据格式：带架构的DataSet XML，经GZip压缩
    /// </summary>
    public static class DataSetUtil
    {
        /// <summary>
        /// DataSet压缩为字节
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static byte[] GetZipBytesByDataSet(DataSet ds)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The GZip stream must be disposed before ToArray, because disposal writes the
                // final block and footer; it also closes ms, which ToArray still allows.
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    ds.WriteXml(zip, XmlWriteMode.WriteSchema);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 字节解压为DataSet
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static DataSet GetDataSetByZipBytes(byte[] bytes)
        {
            DataSet ds = new DataSet();
            using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            {
                // Tables come from the inline schema; bytes that are not valid GZip or XML throw
                // out of this method.
                ds.ReadXml(zip, XmlReadMode.ReadSchema);
            }
            return ds;
        }
    }
}
