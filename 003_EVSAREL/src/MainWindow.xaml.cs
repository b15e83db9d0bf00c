/*
 * Main application window, titled with the product name, that opens the ClientInfo page and shows
 * the client name, a site URL and the assembly version. Its static fields are shared state:
 * LoginWindow fills appConfig and, on successful login, clientInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using System.Windows.Threading;
using WebServiceLib;
using EVSAREL.Pages;

using SkinLib.Windows.Controls;
using System.Reflection;

 

namespace EVSAREL
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public static Config appConfig = null;
        public static WebServiceLib.ClientInfo clientInfo = null;
        public static Version ProgramVersion;


        public MainWindow()
        {
            InitializeComponent();
            Title = Common.ProductConfig.ProductInfo.ProductNameCN;
            ContentSource = new Uri("/Pages/ClientInfo.xaml", UriKind.Relative);
            
            // clientInfo is read once here, so the name and URL appear only if login succeeded
            // before this window was constructed.
            if (clientInfo != null)
            {
                ClientName = clientInfo.ClientName;
                ClientUrl = "http://" + clientInfo.DomainName;
            }
           Version = "版本：" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

    }
}
