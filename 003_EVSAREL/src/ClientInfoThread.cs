/*
 * Runs a background site check for the current client domain and shows the outcome on a page.
 * DoWork runs on the worker thread and fetches a DataSet from CMSClientService.DetectSite. It
 * stores article and product counts and latest times, keyword density strings and a link summary
 * in fields, adds points to a score, and reports a step code from 1 to 4 after each part it fills.
 * OnProgressChanged reads the fields for the reported step and writes text into the assigned UI
 * elements, so each field must be set before its step is reported. Start and Stop drive the
 * BackgroundWorker and the button text, and OnRunWorkerCompleted restores the button and stops the
 * animation.
 */
using System;
using System.Linq;
using WebServiceLib;
using System.ComponentModel;
using System.Windows.Controls;
using System.Data;
using System.Windows.Media.Animation;
using System.Windows;
using System.Threading;

namespace EVSAREL
{
    /// <summary>
    /// The caller must assign the button, the storyboard and the UI element fields before Start,
    /// because the progress and completion handlers write to them directly.
    /// </summary>
    class ClientInfoThread : WorkThread
    {
        #region PUBLIC FIELDS
        public string WebDomain;
        public Button StartButton;
        /// <summary>
        /// When null, OnProgressChanged skips every text update, though the base handler still
        /// runs.
        /// </summary>
        public Page Form;
        #endregion

        #region PRIVATE FIELDS
        public Label ThreadStateLabel;
        int ArticleCount;
        DateTime LatestArticleTime;
        int ProductCount;
        DateTime LatestProductTime;
        /// <summary>
        /// Holds one display string per row of a three-row keyword density table; it keeps the
        /// previous run's strings when the table is missing or has another row count.
        /// </summary>
        string[] KeywordDensity;
        /// <summary>
        /// Holds a formatted link summary, or an empty string when the lookup failed; step 4 shows
        /// a fallback message in the empty case.
        /// </summary>
        string BaiduSnapDate;
        /// <summary>
        /// Reset at the start of each run and built up by DoWork; with every part present it can
        /// reach 25 for articles, 25 for products and 27 for keywords, 77 in total.
        /// </summary>
        int Score;
        #endregion

        #region UI ELEMENTS
        public TextBlock ArticleResult;
        public Label LatestArticleTimeLabel;
        public TextBlock ProductResult;
        public Label LatestProductTimeLabel;
        public TextBlock KeywordDensityTB;
        public TextBlock BaiduSnapShot;
        #endregion

        #region 构造和方法
        public ClientInfoThread()
        {
            // Sized for the three keyword rows that DoWork expects.
            KeywordDensity = new string[3];
        }

        public override void SetProgressBar(ProgressBar pb)
        {
            // Four matches the four step codes DoWork can report, so step 4 fills the bar.
            pb.Maximum = 4;
            base.SetProgressBar(pb);
        }
        protected override object DoWork(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            this.Score = 0;
            // The domain comes from MainWindow.clientInfo, not from WebDomain.
            ServerResult result = CMSClientService.DetectSite(MainWindow.clientInfo.DomainName);
            if (result.Data != null)
            {
                DataSet data = result.Data as DataSet;
                if (data.Tables.Contains("ArticleProduct"))
                {
                    DataTable table = data.Tables["ArticleProduct"];
                    double days;
                    // Each row is read as type name, count, latest time; a row whose first column
                    // is neither Article nor Product is ignored.
                    foreach (DataRow tableRow in table.Rows)
                    {
                        if (tableRow[0].ToString() == "Article")
                        {
                            ArticleCount = Convert.ToInt32(tableRow[1]);
                            LatestArticleTime = Convert.ToDateTime(tableRow[2]);
                            // Count points and age points are added separately: for example, 12
                            // articles with the latest one 45 days old give 10 + 10 = 20.
                            this.Score += ArticleCount < 10 ? 5 : 10;
                            days = DateTime.Now.Subtract(LatestArticleTime).TotalDays;
                            if (days < 30)
                            { this.Score += 15; }
                            else if (days < 90)
                            { this.Score += 10; }
                            else { this.Score += 5; }
                            // The value is a step code, not a percentage; the pause lets each step
                            // show on screen before the next one arrives.
                            worker.ReportProgress(1);
                            Thread.Sleep(500);
                        }
                        if (tableRow[0].ToString() == "Product")
                        {
                            ProductCount = Convert.ToInt32(tableRow[1]);
                            LatestProductTime = Convert.ToDateTime(tableRow[2]);
                            // Same scoring as for articles: 5 or 10 points for the count, then 15,
                            // 10 or 5 for the age.
                            this.Score += ProductCount < 10 ? 5 : 10;
                            days = DateTime.Now.Subtract(LatestProductTime).TotalDays;
                            if (days < 30)
                            { this.Score += 15; }
                            else if (days < 90)
                            { this.Score += 10; }
                            else { this.Score += 5; }
                            worker.ReportProgress(2);
                            Thread.Sleep(500);
                        }
                    }
                }
                if (data.Tables.Contains("KeywordDensity"))
                {
                    DataTable table = data.Tables["KeywordDensity"];
                    // Density strings and points are produced only when exactly three rows arrive;
                    // otherwise step 3 is never reported.
                    if (table.Rows.Count == 3)
                    {
                        double value = 0;
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            value = Convert.ToDouble(table.Rows[i][1]);
                            // Rounding through the "0.000" format and back to double trims
                            // trailing zeros: 2.5 becomes "2.500", then 2.5, and is shown as
                            // "2.5%".
                            KeywordDensity[i] = table.Rows[i][0].ToString() + "  " + Convert.ToDouble(value.ToString("0.000")) + "%";
                            // A density from 2 to 8 inclusive scores 9, any other value scores 5,
                            // so the three rows add between 15 and 27.
                            if (value >= 2 && value <= 8)
                                Score += 9;
                            else
                                Score += 5;
                        }
                        worker.ReportProgress(3);
                        Thread.Sleep(500);
                    }
                }
            }
            string[] snapdata = null;
            // On success the first two entries of snapdata are read, so the service is expected to
            // fill at least two.
            bool blSnap = CMSLinkUnionService.GetLinkStatInfo(MainWindow.clientInfo.DomainName, out snapdata);
            if (blSnap)
            {
                BaiduSnapDate = string.Format("首页反链数是{0}，上月推送到{1}个优秀站点", snapdata[0], snapdata[1]);
          
            }
            else
            {
                BaiduSnapDate = string.Empty;

            }
            // Reported whether or not the link lookup succeeded, so the link text area gets either
            // the summary or the fallback message.
            worker.ReportProgress(4);
            Thread.Sleep(500);
            return null;

        }
        /// <summary>
        /// Runs on the UI thread and turns the fields that DoWork set before each step into text;
        /// codes other than 1 to 4 only reach the base handler.
        /// </summary>
        protected override void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string productName = Common.ProductConfig.ProductInfo.ProductNameCN;
            if (e.ProgressPercentage == 1 && Form != null)
            {
                // Convert.ToInt32 rounds the fractional day count; the 10-day threshold used here
                // differs from the 30- and 90-day bands used for scoring.
                int days = Convert.ToInt32(DateTime.Now.Subtract(LatestArticleTime).TotalDays);
                if (ArticleCount > 0)
                {
                    ArticleResult.Text = "总共有" + ArticleCount + "篇文章，";
                    if (days < 10)
                    {
                        ArticleResult.Text += "新闻更新状态正常。最近一次更新";
                    }
                    else
                    {
                        ArticleResult.Text += "已经有" + days.ToString() + "天没有更新文章，最近一次更新";
                    }
                    LatestArticleTimeLabel.Content = "发生在" + LatestArticleTime.ToString("yyyy年MM月dd日") + "     ";
                }
                else
                {
                    ArticleResult.Text = "您还没有添加文章。";
                }
                // The suggestion is appended in both branches, after the date text when articles
                // exist.
                LatestArticleTimeLabel.Content += productName + "建议您：原创的新闻更有利于提升排名！";

            }
            if (e.ProgressPercentage == 2 && Form != null)
            {
                int days = Convert.ToInt32(DateTime.Now.Subtract(LatestProductTime).TotalDays);
                if (ProductCount > 0)
                {
                    ProductResult.Text = "总共有" + ProductCount + "件产品，";
                    if (days < 10)
                    {
                        ProductResult.Text += "产品更新状态正常。最近一次更新";
                    }
                    else
                    {
                        ProductResult.Text += "已经有" + days.ToString() + "天没有更新产品，最近一次更新";
                    }
                    LatestProductTimeLabel.Content = "发生在" + LatestProductTime.ToString("yyyy年MM月dd日") + "     ";
                }
                else
                {
                    ProductResult.Text = "您还没有添加产品。";
                }
                LatestProductTimeLabel.Content += productName + "建议您：完善的内容和区域推广能很有效的为你推广产品！";
            }
            if (e.ProgressPercentage == 3 && Form != null)
            {
                KeywordDensityTB.Text = KeywordDensity[0];
                KeywordDensityTB.Text += "    " + KeywordDensity[1];
                KeywordDensityTB.Text += "    " + KeywordDensity[2];
            }
            if (e.ProgressPercentage == 4 && Form != null)
            {
                // An empty value means the link lookup failed.
                if (BaiduSnapDate != "")
                {
                    BaiduSnapShot.Text = BaiduSnapDate;
                }
                else
                {
                    BaiduSnapShot.Text = "访问异常，请稍后再试！";
                }
            }
            base.OnProgressChanged(sender, e);
        }
        protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Base handling runs first, then the button goes back to its start label and the
            // animation stops.
            base.OnRunWorkerCompleted(sender, e);
            StartButton.Content = "开始检测";
            this.StoryBoard.Stop();

        }

        public override bool Start()
        {
            bool result = false;
            // A run starts only when a worker exists and is idle; otherwise false is returned and
            // nothing changes.
            if (this.backgroundworker != null && !this.backgroundworker.IsBusy)
            {
                if (this.progressBar != null)
                    this.progressBar.Value = 0;
                this.StoryBoard.Begin();
                this.backgroundworker.RunWorkerAsync(this.Parameter);
                result = true;
            }
            if (result)
            {
                this.progressBar.Value = 0;
                // The button now shows the stop label, so the same button is used to cancel.
                this.StartButton.Content = "停止检测";
            }
            return result;
        }
        public override bool Stop()
        {
            bool result = false;
            // CancelAsync only sets a request flag; true means a request was issued, false that
            // one was already pending.
            if (!this.backgroundworker.CancellationPending)
            {
                this.backgroundworker.CancelAsync();
                result = true;
            }
            return result;
        }
        #endregion
    }
}
