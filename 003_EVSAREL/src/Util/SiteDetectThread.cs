/*
 * Runs fifteen site checks on a background worker and routes each result to one of two bound
 * lists. InitialThread must come first, because Start reads the progress bar and state label it
 * stores. Start clears both lists and sets the button text. Work calls the checks in order and
 * reports each one by index, and OnProgressChanged uses that index to pick the list. Completion or
 * cancellation restores the button text.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using EVSAREL.Pages;

namespace EVSAREL.Util
{
    /// <summary>
    /// 网站检测页的后台线程：依次运行SiteDetectUtil的各检测项，结果随完成显示在列表中
    /// </summary>
    public class SiteDetectThread : WorkThread
    {
        /// <summary>
        /// 域名与安全检测项（结果显示在Result_Safe）
        /// </summary>
        static readonly SiteDetectUtil.DetectDelegate[] SafeDetects = {
            SiteDetectUtil.HTTPStatus,
            SiteDetectUtil.MovedPermanently,
            SiteDetectUtil.ExtensiveDomain,
            SiteDetectUtil.ExpiredDate
        };

        /// <summary>
        /// 访问检测项（结果显示在Result_Visit）
        /// </summary>
        static readonly SiteDetectUtil.DetectDelegate[] VisitDetects = {
            SiteDetectUtil.ResponseTime,
            SiteDetectUtil.GZipEnabled,
            SiteDetectUtil.BufferEnabled,
            SiteDetectUtil.RequestCount,
            SiteDetectUtil.RobotsExists,
            SiteDetectUtil.IndexImgAlt,
            SiteDetectUtil.MobileSiteSupport,
            SiteDetectUtil.BaiduShoulu,
            SiteDetectUtil.BaiduSiteFirst,
            SiteDetectUtil.BaiduSiteCount,
            SiteDetectUtil.HaosouSiteCount
        };

        ObservableCollection<SiteDetectResult> SafeResults = new ObservableCollection<SiteDetectResult>();
        ObservableCollection<SiteDetectResult> VisitResults = new ObservableCollection<SiteDetectResult>();

        /// <summary>
        /// 设置要检测的域名和页面上的状态、进度和结果列表
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="page"></param>
        public void InitialThread(string domain, SiteDetect page)
        {
            this.SetParameter(domain);
            this.scanButton = page.Scan;
            this.stateLabel = page.State;
            this.progressBar = page.Progress;
            page.Result_Safe.ItemsSource = SafeResults;
            page.Result_Visit.ItemsSource = VisitResults;
        }

        public override bool Start()
        {
            // A second Start while running returns false and leaves the previous results and
            // labels untouched.
            if (this.IsBusy)
            {
                return false;
            }
            SafeResults.Clear();
            VisitResults.Clear();
            // Progress counts checks rather than percent, so the maximum is 4 + 11 = 15.
            this.progressBar.Maximum = SafeDetects.Length + VisitDetects.Length;
            this.stateLabel.Content = "正在检测，请稍候...";
            this.scanButton.Content = "停止检测";
            return base.Start();
        }

        protected override object Work(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Safe checks come first, so the index alone tells which list a result belongs to.
            SiteDetectUtil.DetectDelegate[] detects = SafeDetects.Concat(VisitDetects).ToArray();
            for (int i = 0; i < detects.Length; i++)
            {
                // Cancellation is checked only between checks, so a check that is already running
                // finishes before the stop takes effect.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                // ReportProgress carries the check's index in place of a percentage, with its
                // SiteDetectResult as user state.
                worker.ReportProgress(i, detects[i](n));
            }
            return null;
        }

        protected override void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // For index 4, the first visit check, the result goes to VisitResults and the label
            // shows 5/15.
            SiteDetectResult result = e.UserState as SiteDetectResult;
            (e.ProgressPercentage < SafeDetects.Length ? SafeResults : VisitResults).Add(result);
            this.stateLabel.Content = "已完成检测：" + result.DetectName + "（" + (e.ProgressPercentage + 1) + "/" + this.progressBar.Maximum + "）";
            base.OnProgressChanged(sender, e);
        }

        protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(sender, e);
            // Cancelled is true only when Work set e.Cancel, which selects the aborted state text.
            this.stateLabel.Content = e.Cancelled ? "检测已中止" : "检测完毕";
            this.scanButton.Content = "开始检测";
        }
    }
}
