/*
 * Runs keyword-order checks per tab, where each tab is identified by the Tag string of the button
 * pressed. A KeywordOrderThread and a result collection are created for each tag on first use and
 * reused afterwards, and the same button toggles that tag's thread. Export asks a tag's thread to
 * write out its results, and a hyperlink opens its target outside the app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
namespace EVSAREL.Pages
{
    /// <summary>
    /// KeywordOrder.xaml 的交互逻辑
    /// </summary>
    public partial class KeywordOrder : Page
    {
        private Dictionary<string, ObservableCollection<KeywordOrderInfo>> ResultDict;
        private Dictionary<string, KeywordOrderThread> ThreadDict;
        public KeywordOrder()
        {
            InitializeComponent();
            ThreadDict = new Dictionary<string, KeywordOrderThread>();
            ResultDict=new Dictionary<string, ObservableCollection<KeywordOrderInfo>>();
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag is the key for both dictionaries, and it is also the name of the
            // TabItem that the thread reports its state to.
            string tag = (e.Source as Button).Tag.ToString();
            if (!ThreadDict.ContainsKey(tag)) { ThreadDict.Add(tag, new KeywordOrderThread(tag)); }
            if (!ResultDict.ContainsKey(tag)) { ResultDict.Add(tag, new ObservableCollection<KeywordOrderInfo>()); }
            KeywordOrderThread wtRank = ThreadDict[tag];
            ItemsControl rank = FindName("Result_" + tag) as ItemsControl;
            wtRank.TabUI = FindName(tag) as TabItem;//状态提示
            // The tab and domain are assigned again on every click, even when the click stops a
            // running thread.
            wtRank.WebDomain = MainWindow.clientInfo.DomainName;
            if (!wtRank.IsBusy)
            {
              wtRank.Start();
            }
            else
            {
              wtRank.Stop() ;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler, and marking the event handled
            // keeps the page itself from navigating to it.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            string tag = (e.Source as Button).Tag.ToString();
            // A thread exists only after that tag's scan button has been clicked once; until then
            // the user is told that no check has run yet.
            if (ThreadDict.ContainsKey(tag))
            {
                var thread = ThreadDict[tag];
                thread.ExportToExcel();
            }
            else
            {
                MessageBox.Show("还没有检测", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
