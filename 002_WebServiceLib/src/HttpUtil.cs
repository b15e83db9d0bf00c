/*
 * Downloads a page as text in one blocking call; a failed request or a non-success status throws
 * WebException, which is not caught here.
 */
using System.IO;
using System.Net;
using System.Text;

namespace WebServiceLib
{
    /// <summary>
    /// HTTP工具
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 取得网页内容
        /// </summary>
        /// <param name="Url">地址</param>
        /// <param name="Encode">编码，为null时按UTF-8读取</param>
        /// <returns></returns>
        public static string QueryString(string Url, Encoding Encode)
        {
            WebRequest request = WebRequest.Create(Url);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encode ?? Encoding.UTF8))
            {
                // A byte-order mark in the response takes precedence over Encode, since
                // StreamReader detects it by default.
                return reader.ReadToEnd();
            }
        }
    }
}
