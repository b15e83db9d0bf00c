/*
 * Starts the server on the argument port and data folder, then blocks forever.
 */
using System;
using System.IO;
using System.Threading;

namespace CloudServer
{
    /// <summary>
    /// 启动云服务替身：CloudServer.exe 端口 [数据目录]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("用法：CloudServer.exe 端口 [数据目录]");
                Environment.Exit(2);
            }
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            CloudServer server = new CloudServer(int.Parse(args[0]), dataDir);
            server.Start();
            Console.WriteLine("云服务替身已启动：http://*:" + args[0] + "/，数据目录 " + dataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
