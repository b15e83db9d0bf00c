/*
 * Site scan page with one SiteDetectThread for its lifetime. The scan button re-initialises that
 * thread with the configured domain and this page on every click, then starts a scan when idle or
 * requests a stop while busy.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EVSAREL.Util;
using WebServiceLib;
namespace EVSAREL.Pages
{
    /// <summary>
    /// SiteDetect.xaml 的交互逻辑
    /// </summary>
    public partial class SiteDetect : Page
    {
        SiteDetectThread thread;
        public SiteDetect()
        {
            InitializeComponent();
            thread = new SiteDetectThread();
        }

        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            this.thread.InitialThread(MainWindow.appConfig.DomainName, this);
            if (!this.thread.IsBusy)
            {
                this.thread.Start();
            }
            else
            {
                this.thread.Stop();
            }
        }
    }
}
