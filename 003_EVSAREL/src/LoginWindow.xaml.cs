/*
 * Login dialog that checks a domain and serial number against a remote site lookup and, on
 * success, stores the result in MainWindow's static appConfig and clientInfo. The constructor
 * loads or creates the configuration, pre-fills the fields and can start login automatically. The
 * login button starts an animation and hands the field values to LoginThread on a background
 * thread. LoginThread validates the domain, calls GetSiteInfo and compares serial numbers, then
 * saves the configuration. It sends every message, focus change, animation stop and the
 * DialogResult back to the UI thread through dispatchers.
 */
using System;
using Common;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using WebServiceLib;
using System.Text.RegularExpressions;

using SkinLib.Windows.Controls;
using System.Windows.Media.Animation;


namespace EVSAREL
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : ModernDialog
    {
        public LoginWindow()
        {
            InitializeComponent();

            LabelTitle.Content = ProductConfig.ProductInfo.ProductNameCN;
            DomainName.SelectAll();
            DomainName.Focus();

            //读取配置文件
            MainWindow.appConfig = Config.ReadConfig();
            // When ReadConfig returns null, a fresh Config replaces it, because LoginThread writes
            // to appConfig's properties without checking for null.
            if (MainWindow.appConfig == null)
            {
                MainWindow.appConfig = new Config();
            }

            RememberMe.IsChecked = MainWindow.appConfig.RemeberSerialNumber;
            AutoLogin.IsChecked = MainWindow.appConfig.AutoLogin;
            // The saved domain and serial number are filled in only when remembering is on;
            // otherwise the fields are left as they are.
            if (RememberMe.IsChecked == true)
            {
                DomainName.Text = MainWindow.appConfig.DomainName;
                SerialNumber.Text = MainWindow.appConfig.SerialNumber;
            }
            //自动登录：窗口打开后自动开始登录
            if (AutoLogin.IsChecked == true)
            {
                // ContentRendered fires once the window has been drawn, so auto-login starts with
                // the window visible; LoginButton_Click never reads the null event args.
                ContentRendered += (s, e) => LoginButton_Click(LoginButton, null);
            }
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            State.Content = string.Empty;
            //登录图像动画
            Storyboard st = this.FindResource("LoadHeadStoryboard") as Storyboard;
            // The storyboard keeps running until LoginThread stops it through its dispatcher after
            // the login attempt ends.
            st.Begin();
            //开启线程访问
            Action<string, string, bool?, bool?> action = LoginThread;
            action.BeginInvoke(DomainName.Text, SerialNumber.Text, RememberMe.IsChecked, AutoLogin.IsChecked, null, null);
        }

        bool IsSerialNumber(string serialno)
        {
            bool result = true;
            if (serialno == string.Empty)
            {
                result = false;
            }
            else
            {
                result = Regex.IsMatch(serialno, @"\w{4}-\w{4}-\w{4}-\w{4}");
            }
            return result;
        }

        bool IsDomainName(string domain)
        {
            bool result = true;
            // An empty string fails; otherwise IsMatch looks for the pattern anywhere in the text,
            // so one word character, dot or slash is enough, e.g. "a b" passes while " " and "-"
            // fail.
            if (domain == string.Empty)
            {
                result = false;
            }
            else
            {
                //验证域名，目前只验证值是否是字母或数字
                result = Regex.IsMatch(domain, @"[\w./]+");
            }
            return result;
        }

        void LoginThread(string domain, string serialnum, bool? rememberme, bool? autologin)
        {
            //资源只能在界面线程中查找
            Storyboard st = this.Dispatcher.Invoke(() => this.FindResource("LoadHeadStoryboard") as Storyboard);
            bool Result = false;

            if (IsDomainName(domain))
            {
                // A null checkbox state counts as false; both flags are written to appConfig only
                // when the domain passes validation, and reach disk only through SaveConfig on
                // success.
                MainWindow.appConfig.AutoLogin = autologin == true && autologin.HasValue == true;
                MainWindow.appConfig.RemeberSerialNumber = rememberme == true && rememberme.HasValue == true;

                ClientInfo clientinfo = null;
                try
                {
                    ServerResult result = CMSServerService.GetSiteInfo(domain, out clientinfo);
                    // Only ReturnVal 1 reads clientinfo; -1 and 0 set their own messages, and any
                    // other value ends with no message and Result still false.
                    if (result.ReturnVal == 1)
                    {
                        if (clientinfo.SerialNumber == serialnum)
                        {
                            // The typed domain is compared with the previously stored one, and the
                            // admin and CNZZ credentials are cleared before the new domain is
                            // stored.
                            if (domain != MainWindow.appConfig.DomainName)
                            {
                                //登录到另一个域名时，清空管理员账户
                                MainWindow.appConfig.AdminName = "";
                                MainWindow.appConfig.AdminPass = "";
                                MainWindow.appConfig.CNZZCode = "";
                                MainWindow.appConfig.CNZZPassword = "";
                            }
                            // The stored values come from clientinfo, not from the text boxes, and
                            // the config is saved only on this path.
                            MainWindow.appConfig.DomainName = clientinfo.DomainName;
                            MainWindow.appConfig.SerialNumber = clientinfo.SerialNumber;
                            MainWindow.clientInfo = clientinfo;
                            Config.SaveConfig(MainWindow.appConfig);
                            Result = true;
                        }
                        else
                        {
                            State.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    State.Content = "请输入正确的序列号!";
                                }), null);
                            SerialNumber.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    SerialNumber.Focus();
                                }), null);
                        }
                    }
                    else if (result.ReturnVal == -1)
                    {
                        State.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                State.Content = "请检查网络连接!";
                            }), null);
                    }
                    else if (result.ReturnVal == 0)
                    {
                        State.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                State.Content = "域名不存在!";
                            }), null);
                    }
                }
                catch (Exception e1)
                {
                    // Exceptions from the lookup are shown in a message box from this worker
                    // thread; the animation is still stopped below and Result stays false.
                    MessageBox.Show(e1.Message);
                }
            }
            else
            {
                // A domain that fails validation skips the lookup entirely.
                State.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        State.Content = "请输入正确的域名!";
                    }), null);
                DomainName.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DomainName.Focus();
                    }), null);
            }

            st.Dispatcher.BeginInvoke(new Action(() =>
            {
                st.Stop();
            }), null);
            // DialogResult is set only on success, which closes the dialog; on failure the window
            // stays open for another attempt.
            this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (Result)
                        {
                            this.DialogResult = true;
                        }
                    }), null);
        }


    }
}
