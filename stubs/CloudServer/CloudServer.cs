// 云服务替身（stand-in）：代替无法取得的云服务 CMSService.asmx、链接联盟服务 LinkUnionService.asmx
// 和云服务器上的更新文件，供本机运行和测试使用。它不是真正的云服务：没有数据库，账户、序列号、
// 购买和翻译请求一律拒绝，数据来自 data/<域名>/<实体>.xml，修改只保存在内存中。
// 监听 http://*:端口/，程序经代理设置（http_proxy、WebRequest.DefaultWebProxy、defaultProxy）
// 把固定的主机名指向本机，请求以原来的主机名和路径到达这里。
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using WebServiceLib;

namespace CloudServer
{
    /// <summary>
    /// 云服务替身的HTTP服务：POST到*.asmx为SOAP的ProcessRequest，GET为数据目录下的文件
    /// </summary>
    public class CloudServer
    {
        const string SoapNamespace = "http://tempuri.org/";

        readonly HttpListener listener = new HttpListener();
        readonly string dataDir;
        readonly CloudData data;

        public CloudServer(int port, string dataDir)
        {
            this.dataDir = dataDir;
            this.data = new CloudData(dataDir);
            listener.Prefixes.Add("http://*:" + port + "/");
        }

        /// <summary>
        /// 开始监听
        /// </summary>
        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                // Any POST to a path ending in .asmx is answered as ProcessRequest, whatever
                // operation the SOAPAction header or body names, and the Key element is never
                // read; an ASP.NET .asmx service dispatches each call by the operation it names.
                if (context.Request.HttpMethod == "POST" && path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
                {
                    Write(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Soap(context.Request)));
                }
                else
                {
                    string file = Path.Combine(dataDir, Uri.UnescapeDataString(path).TrimStart('/'));
                    if (File.Exists(file))
                        Write(response, file.EndsWith(".xml") ? "text/xml; charset=utf-8" : "text/html; charset=utf-8", File.ReadAllBytes(file));
                    else
                        response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                // A failure gives a bare 500 with an empty body, whereas an ASP.NET web service
                // answers a failing call with a SOAP fault.
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// 处理SOAP请求ProcessRequest(RequestType, InputData, Key)，返回SOAP应答
        /// </summary>
        string Soap(HttpListenerRequest request)
        {
            XmlDocument doc = new XmlDocument();
            using (Stream body = request.InputStream)
            {
                doc.Load(body);
            }
            int requestType = int.Parse(doc.SelectSingleNode("//*[local-name()='RequestType']").InnerText);
            byte[] input = Convert.FromBase64String(doc.SelectSingleNode("//*[local-name()='InputData']").InnerText);

            DataSet answer = data.Process((RequestTypeEnum)requestType, DataSetUtil.GetDataSetByZipBytes(input));

            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<ProcessRequestResponse xmlns=\"" + SoapNamespace + "\"><ProcessRequestResult>" +
                Convert.ToBase64String(DataSetUtil.GetZipBytesByDataSet(answer)) +
                "</ProcessRequestResult></ProcessRequestResponse></soap:Body></soap:Envelope>";
        }
    }
}
