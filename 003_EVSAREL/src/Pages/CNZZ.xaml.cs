/*
 * Hosts a WinForms WebBrowser in the page and logs it into the CNZZ statistics site. The
 * constructor builds the browser and calls LoadPage. LoadPage may reload the config and ask for
 * the site code, then navigates to the login page. When that page finishes loading, the password
 * is filled in and the login button clicked once per load, as tracked by FirstLoad. Reaching
 * main.php marks success and saves the config, while progress events drive the progress bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EVSAREL.Pages
{
    /// <summary>
    /// CNZZ.xaml 的交互逻辑
    /// </summary>
    public partial class CNZZ : Page
    {
        System.Windows.Forms.WebBrowser web;
        /// <summary>
        /// Set by each LoadPage call and cleared by the first completed login page, so a login page
        /// that loads again (for example after a wrong password) is not submitted again and again.
        /// </summary>
        private bool FirstLoad = true;
        /// <summary>
        /// Once true, LoadPage keeps the config in memory instead of reading it again.
        /// </summary>
        private bool LoginSuccessed = false;
        public CNZZ()
        {
            InitializeComponent();
            FirstLoad = true;
            LoginSuccessed = false;
            // The WinForms browser can only sit in the WPF grid through a WindowsFormsHost.
            System.Windows.Forms.Integration.WindowsFormsHost WinHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            web = new System.Windows.Forms.WebBrowser();
            web.ScrollBarsEnabled = false;
            web.IsWebBrowserContextMenuEnabled = false;
            web.ScriptErrorsSuppressed = false;
            web.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(web_ProgressChanged);
            web.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(web_DocumentCompleted);
            WinHost.Child = web;
            Grid.Children.Add(WinHost);
            WinHost.SetValue(Grid.RowProperty, 1);
            // Called last because LoadPage navigates web, which must already exist.
            LoadPage(true);
        }
        private void LoadPage(bool ReadConfig)
        {
            if (!LoginSuccessed)
            {
                if (ReadConfig)
                {
                    // Replaces the shared config object, so dialogs bound to the old instance are
                    // not updated.
                    MainWindow.appConfig = Config.ReadConfig();
                }
            }
            if (string.IsNullOrEmpty(MainWindow.appConfig.CNZZCode))
            {
                CNZZAcount account = new CNZZAcount();
                // If the dialog is cancelled, the method returns without navigating and leaves
                // FirstLoad as it was.
                if (account.ShowDialog() != true)
                    return;
            }
            if (!string.IsNullOrEmpty(MainWindow.appConfig.CNZZCode))
            {
                // The current time is appended to the query, so the URL is different on each call.
                string url = "http://new.cnzz.com/v1/login.php?siteid=" + MainWindow.appConfig.CNZZCode + "&" + DateTime.Now.ToString();
                web.Url = new Uri(url);
            }
            FirstLoad = true;
        }
        private void web_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                System.Windows.Forms.WebBrowser webBrowser1 = sender as System.Windows.Forms.WebBrowser;
                // Both the login page and the site home page are treated as places where login can
                // start.
                if (e.Url.AbsoluteUri.ToLower().Contains("login.php") ||
                    e.Url.AbsoluteUri.ToLower().Equals("http://www.cnzz.com/"))
                {
                    if (FirstLoad)
                    {
                        System.Diagnostics.Trace.WriteLine("StartLogin");
                        FirstLoad = false;
                        LoginSuccessed = false;
                        System.Windows.Forms.HtmlElement tbPassword = webBrowser1.Document.GetElementById("password");
                        System.Windows.Forms.HtmlElement btnLogin = webBrowser1.Document.GetElementById("getdata");
                        // If either element is missing, nothing is submitted, and FirstLoad stays
                        // false until LoadPage runs again.
                        if (tbPassword != null && btnLogin != null)
                        {
                            tbPassword.SetAttribute("value", MainWindow.appConfig.CNZZPassword);
                            btnLogin.InvokeMember("click");
                        }

                    }

                }
                if (e.Url.AbsoluteUri.ToLower().Contains("main.php"))
                {
                    LoginSuccessed = true;
                    // Saves only when both the code and password are non-empty, and reports
                    // EncryptConfig.ErrorStr if saving fails.
                    if (MainWindow.appConfig.CNZZCode != "" && MainWindow.appConfig.CNZZPassword != "")
                    {
                        if (!Config.SaveConfig(MainWindow.appConfig))
                            MessageBox.Show("配置保存失败！" + EncryptConfig.ErrorStr, "保存配置", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }

                    System.Diagnostics.Trace.WriteLine("LoginSucess");
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("CNZZ登录失败！" + ex.Message, "CNZZ统计", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void web_ProgressChanged(object sender, System.Windows.Forms.WebBrowserProgressChangedEventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;
            // The progress values are longs and are converted to int for the bar. Zero or negative
            // values mean loading has ended or is unknown, so the bar is hidden only once
            // ReadyState is Complete.
            if (e.CurrentProgress > 0 && e.MaximumProgress > 0)
            {
                progressBar.Maximum = Convert.ToInt32(e.MaximumProgress);
                progressBar.Value = Convert.ToInt32(e.CurrentProgress);
            }
            else
            {
                if (web.ReadyState == System.Windows.Forms.WebBrowserReadyState.Complete)
                {
                    progressBar.Value = 0;
                    progressBar.Visibility = Visibility.Hidden;

                }
            }

        }



        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Shows a message box with the handler's name each time the page's Focusable value
        /// changes.
        /// </summary>
        private void Page_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            MessageBox.Show("Page_FocusableChanged");

        }

    }
}
