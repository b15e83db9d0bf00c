/*
 * Runs a five-step status check of the client's site on a BackgroundWorker and shows each step's
 * result in its own row of the page. DoWork calls Step1 to Step5 in order on the worker thread.
 * Each step queries a web service for MainWindow.clientInfo.DomainName, appends one SummeryData,
 * and then DoWork reports the step number. OnProgressChanged turns that number into an index into
 * both lists, copies text and button state into the matching SummeryUI, points its browser at a
 * server page and enables its tab. Start and OnRunWorkerCompleted swap the start button's caption
 * and begin or stop the storyboard around each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Data;
using WebServiceLib;
namespace EVSAREL
{
    /// <summary>
    /// Five-step site check. Each step adds one SummeryData, and progress k shows entry k-1 on
    /// SummeryUIS[k-1], so both lists must be in step order; ResetUI empties SummeryDataS before
    /// a rerun.
    /// </summary>
    class EffectThread : WorkThread
    {
        public List<SummeryData> SummeryDataS;
        public List<SummeryUI> SummeryUIS;
        /// <summary>
        /// Text and button state produced by one step on the worker thread, held until
        /// OnProgressChanged copies it into controls.
        /// </summary>
        public class SummeryData
        {
            public string Summary;
            public string Detail;
            public string Btn;
            public bool BtnEnable;
        }
        /// <summary>
        /// Controls for one step's row. The caller fills this list, and OnProgressChanged sets
        /// WB.Url and enables tabItem only once that step has finished.
        /// </summary>
        public class SummeryUI
        {
            public Label Summary;
            public Label Detail;
            public Button Btn;
            public System.Windows.Forms.WebBrowser WB;
            public System.Windows.Controls.TabItem tabItem;
         }
        public string WebDomain;
        public Button StartButton;
        public Page Form;
        public Label ThreadStateLabel;
        private int ArticleCount;
        private DateTime LatestArticleTime;
        private int ProductCount;
        private DateTime LatestProductTime;
        private string[] KeywordDensity;
        private string BaiduSnapDate;
        private int Score;
        public TextBlock ArticleResult;
        public Label LatestArticleTimeLabel;
        public TextBlock ProductResult;
        public Label LatestProductTimeLabel;
        public TextBlock KeywordDensityTB;
        public TextBlock BaiduSnapShot;

        public EffectThread()
        {
            this.SummeryDataS = new List<SummeryData>();
            this.SummeryUIS = new List<SummeryUI>();
        }

        /// <summary>
        /// Clears only the collected results, label texts and button enablement. Button captions,
        /// browser pages and tab states keep their values until the next run overwrites them.
        /// </summary>
        public void ResetUI() 
        {
            this.SummeryDataS.Clear();
            foreach (SummeryUI s in this.SummeryUIS) {
                s.Summary.Content = string.Empty;
                s.Detail.Content = string.Empty;
                s.Btn.IsEnabled = false;
            }
        }

        public override void SetProgressBar(ProgressBar pb)
        {
            //5步：1.维护2.软文发布3.链接推送4.商机发布5.品牌推广
            pb.Maximum = 6;
            base.SetProgressBar(pb);
        }

        //判断维护信息
        private void Step1()
        {
            // Each step adds exactly one entry, on success and on failure alike. This keeps entry
            // k-1 aligned with the row that step k updates.
            ServerResult result = CMSClientService.CommonGet(MainWindow.clientInfo.DomainName, "MaintainInfo");
            if (result.ReturnVal == 1)
            {
                DataSet ds = result.Data as DataSet;
                DataTable dt = ds.Tables[0];
                // Reads the first row as total update count, count for the last 30 days and last
                // update time. The row is only read when ReturnVal is 1.
                int TotalCount = Convert.ToInt32(dt.Rows[0][0]);
                int MonthCount = Convert.ToInt32(dt.Rows[0][1]);
                DateTime time = Convert.ToDateTime(dt.Rows[0][2]);
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "站点维护正常，最近30天更新新闻" + MonthCount + "篇",
                    Detail = "从建站开始至今，总共维护更新新闻" + TotalCount + "篇，最近这次更新发生在" + time.ToString("yyyy年MM月dd日"),
                    Btn = "查看详情",
                    BtnEnable = true
                });
            }
            else
            {
                // On failure the service's ReturnStr becomes the detail text, and the button is
                // disabled so the detail page cannot be opened.
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "维护信息获取失败，请稍后重试",
                    Detail = result.ReturnStr,
                    Btn = "查看详情",
                    BtnEnable = false
                });
            }
        }

        //判断软文状态
        private void Step2()
        {
            ServerResult result = CMSServerService.CommonGet(MainWindow.clientInfo.DomainName, "SoftArticlePubStat");
            if (result.ReturnVal == 1)
            {
                DataSet ds = result.Data as DataSet;
                DataTable dt = ds.Tables[0];
                // Here the first column fills the summary's site count and the second column fills
                // the detail. When the second column is 0 or less, a fixed "preparing" text
                // replaces the count and date.
                int TotalCount = Convert.ToInt32(dt.Rows[0][0]);
                int MonthCount = Convert.ToInt32(dt.Rows[0][1]);
                DateTime time = Convert.ToDateTime(dt.Rows[0][2]);
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "软文发布引擎正常，战云可发布资源站点" + TotalCount + "个",
                    Detail = MonthCount > 0 ? ("从建站开始至今，总共发布软文" + MonthCount + "篇，最近这次发布发生在" + time.ToString("yyyy年MM月dd日")) : "软文准备发布中",
                    Btn = "查看详情",
                    BtnEnable = true
                });
            }
            else
            {
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "软文联播信息获取失败，请稍后重试",
                    Detail = result.ReturnStr,
                    Btn = "查看详情",
                    BtnEnable = false
                });
            }
        }

        //链接推送
        private void Step3()
        {
            string[] Result = null;
            // Result is an out array read as four values: home-page backlinks, home-page pushes,
            // inner-page backlinks and inner-page pushes.
            bool Ret = CMSLinkUnionService.GetLinkStatInfo(MainWindow.clientInfo.DomainName, out Result);
            if (Ret)
            {
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = string.Format("首页反链数是{0}，上月推送到{1}个优秀站点", Result[0], Result[1]),
                    Detail = string.Format("内页反链数是{0}，上月推送到{1}个优秀站点", Result[2], Result[3]),
                    Btn = "查看详情",
                    BtnEnable = true
                });
            }
            else
            {
                // The failure branch has no service message to show, so the detail is left empty.
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "链接信息获取失败，请稍后重试",
                    Detail = string.Empty,
                    Btn = "查看详情",
                    BtnEnable = false
                });
            }
        }

        //判断商机发布状态
        private void Step4()
        {
            ServerResult result = CMSServerService.CommonGet(MainWindow.clientInfo.DomainName, "HangWang");
            if (result.ReturnVal == 1)
            {
                DataSet ds = result.Data as DataSet;
                DataTable dt = ds.Tables[0];
                // The platform count is the number of rows returned, not a value stored in a
                // column.
                int PlatformCount = dt.Rows.Count;
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "商机发布引擎正常，战云可发布商机平台新增至" + PlatformCount + "个",
                    Detail = "点击查看详情可以查看行网推广内容",
                    Btn = "查看详情",
                    BtnEnable = true
                });
            }
            else
            {
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "商机发布信息获取失败，请稍后重试",
                    Detail = result.ReturnStr,
                    Btn = "查看详情",
                    BtnEnable = false
                });
            }
        }

        //判断品牌推广状态
        private void Step5()
        {
            ServerResult result = CMSServerService.CommonGet(MainWindow.clientInfo.DomainName, "HangWang");
            if (result.ReturnVal == 1)
            {
                DataSet ds = result.Data as DataSet;
                DataTable dt = ds.Tables[0];
                // Uses the same query and row count as Step4, shown with brand-promotion wording.
                int PlatformCount = dt.Rows.Count;
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "全网优秀品牌推广资源平台精选" + PlatformCount + "家深度合作",
                    Detail = "点击查看详情可以查看品牌推广详情",
                    Btn = "查看详情",
                    BtnEnable = true
                });
            }
            else
            {
                SummeryDataS.Add(new SummeryData()
                {
                    Summary = "品牌推广信息获取失败，请稍后重试",
                    Detail = result.ReturnStr,
                    Btn = "查看详情",
                    BtnEnable = false
                });
            }
        }

        /// <summary>
        /// Reports step numbers 1 to 5 rather than percentages. Each report follows its step's Add,
        /// so entry k-1 already exists when OnProgressChanged handles k.
        /// </summary>
        protected override object DoWork(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            this.Score = 0;
            this.Step1();
            worker.ReportProgress(1);
            this.Step2();
            worker.ReportProgress(2);
            this.Step3();
            worker.ReportProgress(3);
            this.Step4();
            worker.ReportProgress(4);
            this.Step5();
            worker.ReportProgress(5);
            return null;
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured by
        /// RunWorkerAsync, so the controls are set there, not on the worker thread.
        /// </summary>
        protected override void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string productName = Common.ProductConfig.ProductInfo.ProductNameCN;
            // For example, progress 3 gives index 2: the third result goes into the third row.
            int i = e.ProgressPercentage - 1;
            this.SummeryUIS[i].Summary.Content = this.SummeryDataS[i].Summary;
            this.SummeryUIS[i].Detail.Content = this.SummeryDataS[i].Detail;
            this.SummeryUIS[i].Btn.Content = this.SummeryDataS[i].Btn;
            this.SummeryUIS[i].Btn.IsEnabled = this.SummeryDataS[i].BtnEnable;

            // The state label names the step that runs next. Step 5 reports the completed text.
            if (e.ProgressPercentage == 0)
            {
                this.ThreadStateLabel.Content = "正在检测维护信息";
            }
            if (e.ProgressPercentage == 1)
            {
                this.SummeryUIS[i].WB.Url = new Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/MaintainArticle.aspx?domain=" + MainWindow.clientInfo.DomainName);
                // Each status line names the next step to run, in the step order.
                this.ThreadStateLabel.Content = "正在检测软文联播信息";
                this.SummeryUIS[i].tabItem.IsEnabled = true;
            }
            if (e.ProgressPercentage == 2)
            {
                this.SummeryUIS[i].WB.Url = new Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/SoftArticlePub.aspx?domain=" + MainWindow.clientInfo.DomainName);
                this.ThreadStateLabel.Content = "正在检测链接推送信息";
                this.SummeryUIS[i].tabItem.IsEnabled = true;
            }
            if (e.ProgressPercentage == 3)
            {
                this.SummeryUIS[i].WB.Url = new Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/Links.aspx?domain=" + MainWindow.clientInfo.DomainName);
                this.ThreadStateLabel.Content = "正在检测商机发布信息";
                this.SummeryUIS[i].tabItem.IsEnabled = true;
            }
            if (e.ProgressPercentage == 4)
            {
                this.SummeryUIS[i].WB.Url = new Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/News.aspx?domain=" + MainWindow.clientInfo.DomainName);
                this.ThreadStateLabel.Content = "正在检测品牌推广信息";
                this.SummeryUIS[i].tabItem.IsEnabled = true;
            }
            if (e.ProgressPercentage == 5)
            {
                this.SummeryUIS[i].WB.Url = new Uri("http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/Desktop/Companys.aspx?domain=" + MainWindow.clientInfo.DomainName);
                this.ThreadStateLabel.Content = "检测完毕";
                this.SummeryUIS[i].tabItem.IsEnabled = true;
            }
            // The base call moves the bar to the progress plus one, capped at Maximum.
            base.OnProgressChanged(sender, e);
        }

        protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The base call fills the bar, clears the base state label and stops its storyboard.
            // The lines below then restore this page's button caption.
            base.OnRunWorkerCompleted(sender, e);
            this.StartButton.Content = "开始检测";
            this.StoryBoard.Stop();
        }

        /// <summary>
        /// Extends the base Start by beginning the storyboard before the worker runs and by
        /// switching the button caption to the stop text.
        /// </summary>
        public override bool Start()
        {
            bool result = false;
            // A run is refused while the worker is still busy, and false is returned.
            if (this.backgroundworker != null && !this.backgroundworker.IsBusy)
            {
                if (this.progressBar != null)
                {
                    this.progressBar.Value = 0;
                }
                this.StoryBoard.Begin();
                this.backgroundworker.RunWorkerAsync(this.Parameter);
                result = true;
            }
            if (result)
            {
                this.progressBar.Value = 0;
                this.StartButton.Content = "停止检测";
            }
            return result;
        }

        /// <summary>
        /// Only requests cancellation. It returns false when a request is already pending.
        /// </summary>
        public override bool Stop()
        {
            bool result = false;
            if (!this.backgroundworker.CancellationPending)
            {
                this.backgroundworker.CancelAsync();
                result = true;
            }
            return result;
        }
    }
}
