/*
 * Builds a WPF page that embeds five Windows Forms web browsers and runs a background scan through
 * an EffectThread. The constructor creates the browsers first, then registers one SummeryUI entry
 * per section that links its summary text, detail, button, browser and tab, so the thread can
 * update them. The scan button toggles that thread between running and stopped. Each section
 * button switches to its tab and loads a server page for the client's domain into that section's
 * browser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using WebBrowser = System.Windows.Forms.WebBrowser;
namespace EVSAREL.Pages
{
    /// <summary>
    /// EffectCenter.xaml 的交互逻辑
    /// </summary>
    public partial class EffectCenter : Page
    {
        /// <summary>
        /// The page's single scan worker; its IsBusy flag decides whether the scan button starts it
        /// or stops it.
        /// </summary>
        private EffectThread wtEffect;
        /// <summary>
        /// Each of these browsers is created in InitBrowser and stays null until then.
        /// </summary>
        private WebBrowser ArticleWB;
        private WebBrowser ShangjiWB;
        private WebBrowser SoftArticleWB;
        private WebBrowser UnionLinkWB;
        private WebBrowser BrandWB;
        public EffectCenter()
        {
            InitializeComponent();
            //前台页面数据展示器
            this.InitBrowser();
            wtEffect = new EffectThread();
            wtEffect.ThreadStateLabel = ProgressText;
            // FindResource throws if the element named Baidu has no ST_Effect resource, and the as
            // cast passes null if that resource is not a Storyboard.
            wtEffect.SetStoryBoard(Baidu.FindResource("ST_Effect") as System.Windows.Media.Animation.Storyboard);
            wtEffect.StartButton = btnScan;
            // Tab indexes 1 to 5 match the SelectedIndex values used by the section button
            // handlers, so each summary's tab is the one its button opens.
            wtEffect.SummeryUIS.Add(new EffectThread.SummeryUI {
                Summary = this.MaintainSummary,
                Detail = this.MaintainDetail,
                Btn = this.MaintainBtn,
                WB = ArticleWB,
                tabItem = Tabs.Items[1] as TabItem
            });
            wtEffect.SummeryUIS.Add(new EffectThread.SummeryUI
            {
                Summary = this.RuanwenSummary,
                Detail = this.RuanwenDetail,
                Btn = this.RuanwenBtn,
                WB = SoftArticleWB,
                tabItem = Tabs.Items[2] as TabItem
            });
            wtEffect.SummeryUIS.Add(new EffectThread.SummeryUI {
                Summary = this.LinkSummary,
                Detail = this.LinkDetail,
                Btn = this.LinkBtn,
                WB = UnionLinkWB,
                tabItem = Tabs.Items[3] as TabItem
            });
            wtEffect.SummeryUIS.Add(new EffectThread.SummeryUI {
                Summary = this.ShangjiSummary,
                Detail = this.ShangjiDetail,
                Btn = this.ShangjiBtn,
                WB = ShangjiWB,
                tabItem = Tabs.Items[4] as TabItem
            });
            wtEffect.SummeryUIS.Add(new EffectThread.SummeryUI {
                Summary = this.BrandSummary,
                Detail = this.BrandDetail,
                Btn = this.BrandBtn,
                WB = BrandWB,
                tabItem = Tabs.Items[5] as TabItem
            });
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // One button toggles the scan: when idle it starts a run, and when busy it stops the
            // current one. The domain and progress bar are set again on every start, before
            // ResetUI and Start, so each run uses the current client domain.
            if (!wtEffect.IsBusy)
            {
                wtEffect.WebDomain = MainWindow.clientInfo.DomainName;
                wtEffect.SetProgressBar(Progress);
                wtEffect.ResetUI();
                wtEffect.Start();
            }
            else
            {                           
                wtEffect.Stop();
            }
        }


        /// <summary>
        /// 初始化前台页面数据展示器
        /// </summary>
        public void InitBrowser()
        {
            //要追加的Gird数组
            var grids = new Grid[] {
                ArticleGrid,ShangjiGrid,SoftArticleGrid,UnionLinkGrid,BrandGrid
            };

             ArticleWB = new WebBrowser();
             ShangjiWB = new WebBrowser();
             SoftArticleWB = new WebBrowser();
             UnionLinkWB = new WebBrowser();
             BrandWB = new WebBrowser();

            // The browsers are listed in the same order as grids, so index i pairs each browser
            // with its grid. Both arrays must keep matching lengths and order.
            var webBrowsers = new WebBrowser[] {
                ArticleWB,ShangjiWB,SoftArticleWB,UnionLinkWB,BrandWB
            };
            for (int i = 0; i < grids.Length; i++)
            {
                var winHost = new WindowsFormsHost();
                webBrowsers[i].IsWebBrowserContextMenuEnabled = false;
                // Script errors are not suppressed, so a page with script errors can raise error
                // dialogs.
                webBrowsers[i].ScriptErrorsSuppressed = false;
                webBrowsers[i].ProgressChanged += new WebBrowserProgressChangedEventHandler(web_ProgressChanged);
                webBrowsers[i].DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(web_DocumentCompleted);
                // A WinForms control can sit inside a WPF grid only through a WindowsFormsHost.
                winHost.Child = webBrowsers[i];
                grids[i].Children.Add(winHost);
                // Places the host in the grid's second row, which is row index 1.
                winHost.SetValue(Grid.RowProperty, 1);
            }
        }

        //文档加载完毕时
        void web_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        //进度条状态
        void web_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// 各个板块维护方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaintainBtn_Click(object sender, RoutedEventArgs e)
        {
            Tabs.SelectedIndex=1;
            // Selects the Maintain tab, then points its browser at the server's MaintainArticle
            // page with the client domain in the query; setting Url starts the load. The other
            // four handlers follow the same pattern, each with its own tab index, browser and
            // page.
            ArticleWB.Url = new System.Uri("http://"+Common.ProductConfig.ProductInfo.ServerDomain+"/Desktop/MaintainArticle.aspx?domain=" + MainWindow.clientInfo.DomainName);
               
            }
        private void RuanwenBtn_Click(object sender, RoutedEventArgs e)
        {
            Tabs.SelectedIndex=2;
               SoftArticleWB.Url = new System.Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/SoftArticlePub.aspx?domain=" + MainWindow.clientInfo.DomainName);
               
            }
        private void LinkBtn_Click(object sender, RoutedEventArgs e)
        {
            Tabs.SelectedIndex=3;
               UnionLinkWB.Url = new System.Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/Links.aspx?domain=" + MainWindow.clientInfo.DomainName);   
            }
        private void ShangjiBtn_Click(object sender, RoutedEventArgs e)
        {
            Tabs.SelectedIndex=4;
               ShangjiWB.Url = new System.Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/News.aspx?domain=" + MainWindow.clientInfo.DomainName);
               
            }
        private void BrandBtn_Click(object sender, RoutedEventArgs e)
        {
            Tabs.SelectedIndex=5;
               BrandWB.Url = new System.Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/Companys.aspx?domain=" + MainWindow.clientInfo.DomainName);
               
            }
        }
    }
