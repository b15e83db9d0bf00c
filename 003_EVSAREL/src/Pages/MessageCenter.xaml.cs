/*
 * Lists the site's inquiry messages on a page and reloads them when the refresh button is pressed.
 * The constructor binds the grid to an ObservableCollection. If no message-center account is
 * saved, it first opens a modal dialog, and then it starts ListMessageThread through a delegate's
 * BeginInvoke. That method fetches the list on a background thread and queues every change to the
 * collection, and every message box, onto the dispatcher. The stored IAsyncResult lets
 * Button_Click skip a refresh while a load is still running.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EVSAREL.Util;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using WebServiceLib;

namespace EVSAREL.Pages
{
    /// <summary>
    /// MessageCenter.xaml 的交互逻辑
    /// </summary>
    public partial class MessageCenter : Page
    {

        /// <summary>
        /// Delegate reused for every load, so each refresh runs the same ListMessageThread.
        /// </summary>
        System.Action thread;
        /// <summary>
        /// The load now running; refresh starts no second load while it runs.
        /// </summary>
        System.IAsyncResult loading;
        /// <summary>
        /// Bound as ItemsSource and changed only inside dispatcher callbacks, because
        /// ListMessageThread runs off the UI thread.
        /// </summary>
        ObservableCollection<Util.Message> Result = new ObservableCollection<Util.Message>();
        public MessageCenter()
        {
            InitializeComponent();
            MessageResult.ItemsSource = Result;
            //没有保存消息中心账户时，先设置账户
            if (string.IsNullOrEmpty(MainWindow.appConfig.AdminName))
            {
                // ShowDialog blocks until the account dialog closes, so the first load starts only
                // after that.
                new MessageCenterUser().ShowDialog();
            }
            this.thread = new System.Action(ListMessageThread);
            this.loading = this.thread.BeginInvoke(null, null);
        }

        private void ListMessageThread() 
        {
            try
            {
                // Asks for page 1 with a page size of 100000, so all messages arrive in one call.
                ServerResult msgResult = CMSServerService.GetInstance().CommonList("Message", MainWindow.clientInfo.DomainName, 1, 100000);
                GridJson Msgs;
                if (msgResult.ReturnVal > 0) {
                    // A positive ReturnVal means ReturnStr holds the grid JSON. Any other value is
                    // treated the same as an empty list.
                    Msgs = JsonConvert.DeserializeObject(msgResult.ReturnStr, typeof(GridJson)) as GridJson;
                }
                else
                {
                    Msgs = null;
                }

                // Queued before the Add callbacks, so the dispatcher clears old rows first and
                // then runs the adds in the order they were queued.
                this.MessageResult.Dispatcher.BeginInvoke(new System.Action(() => 
                {
                    Result.Clear();
                }));

                if (Msgs != null)
                {
                    if (Msgs.total > 0)
                    {
                        foreach (Row msg in Msgs.rows)
                        {
                            // Only rows with exactly six cells are shown, mapped by position to
                            // id, contact, phone, time, content and checked flag. Other rows are
                            // skipped.
                            if (msg.cell.Length == 6)
                            {
                                this.MessageResult.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    Result.Add(new Util.Message()
                                    {
                                        Id = msg.cell[0],
                                        Contactor = msg.cell[1],
                                        PhoneNumber = msg.cell[2],
                                        MessageTime = msg.cell[3],
                                        MessageContent = msg.cell[4],
                                        IsCheck = msg.cell[5]
                                    });
                                }));
                            }
                        }
                    }
                    else
                    {
                        this.btnRefresh.Dispatcher.BeginInvoke(new System.Action(() => 
                        {
                            MessageBox.Show("暂时没有询盘信息。", "查询完毕", MessageBoxButton.OK, MessageBoxImage.Information);
                        }));
                    }
                }
                else
                {
                    this.btnRefresh.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        MessageBox.Show("暂时没有询盘信息。", "查询完毕", MessageBoxButton.OK, MessageBoxImage.Information);
                    }));
                }
            }
            catch {
                // Any exception in the fetch or parse ends up here. The grid then keeps whatever
                // the queued callbacks have already done.
                this.btnRefresh.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show("读取异常，请稍后再试\n您也可以登录网站后台查看询盘信息。", "出错了", MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
            // Runs after success, empty results and errors alike, restoring the caption that
            // Button_Click changed.
            this.btnRefresh.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.btnRefresh.Content = "刷新";
            }));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // The Tag holds the text to show. A link without a Tag does nothing.
            if (link.Tag!=null)
            {
                MessageBox.Show(link.Tag.ToString(), "消息内容", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while the previous load has not finished, so two loads never fill the
            // collection at once.
            if (!this.loading.IsCompleted)
            {
                return;
            }
            this.btnRefresh.Content = "稍等";
            // Updates layout so the waiting caption is laid out before the reload starts.
            this.UpdateLayout();
            this.loading = this.thread.BeginInvoke(null, null);
        }
    }
}
