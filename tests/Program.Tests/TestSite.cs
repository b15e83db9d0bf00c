using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Program.Tests
{
    /// <summary>
    /// A web site on a loopback port that answers every host name sent to it through the proxy
    /// setting; the handler gets the request and fills the response.
    /// </summary>
    sealed class TestSite : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public TestSite(Action<HttpListenerRequest, HttpListenerResponse> handler)
        {
            int port = Proxy.FreePort();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Proxy.PointAt(port);
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { handler(context.Request, context.Response); }
                    finally { context.Response.Close(); }
                }
            }) { IsBackground = true }.Start();
        }

        public static void Write(HttpListenerResponse response, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
