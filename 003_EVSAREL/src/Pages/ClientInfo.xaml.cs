/*
 * Shows the current client's name, site link and registration period, and runs a site check that
 * scores the site and fills result labels. The constructor gives the page's controls and the load
 * storyboard to a ClientInfoThread, and the scan button starts or stops that worker.
 * ScanThreadMain asks the CMS service for article, product and keyword-density tables, then
 * searches Baidu for the site's snapshot date, adding points at each step. Every UI change goes
 * through the control's Dispatcher so the scan can run off the UI thread, and ScanThread wraps it
 * with status text and stops and pauses the storyboard.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WebServiceLib;
using System.Data;
using System.Text.RegularExpressions;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Threading;

namespace EVSAREL.Pages
{
    /// <summary>
    ///     Interaction logic for ClientInfo.xaml
    /// </summary>
    public partial class ClientInfo
    { private ClientInfoThread wtSiteDetect;
        /// <summary>
        ///     Initializes a new instance of the ClientInfo class.
        /// </summary>
        public ClientInfo()
        { InitializeComponent();
          CompanyName.Text = MainWindow.clientInfo.ClientName;
          // The stored domain is a bare host, so the scheme is added here; CompanyUrl_Click later
          // opens this same URI.
          CompanyUrl.NavigateUri = new Uri("http://" + MainWindow.clientInfo.DomainName);
          // The period runs from RegisterDate to the same day PurchaseYear years later; with
          // PurchaseYear 3, a registration day D shows D and D plus three years, both as
          // yyyy-MM-dd.
          Domain.Content = "[" + MainWindow.clientInfo.RegisterDate.ToString("yyyy-MM-dd") + "至" + MainWindow.clientInfo.RegisterDate.AddYears(MainWindow.clientInfo.PurchaseYear).ToString("yyyy-MM-dd") + "]";
          // The worker keeps references to these controls and updates them itself, so every
          // assignment must happen before the first Start.
          wtSiteDetect = new ClientInfoThread();
          wtSiteDetect.SetStoryBoard(FindResource("LoadHeadStoryboard") as Storyboard);
          wtSiteDetect.StartButton = btnScan;
          wtSiteDetect.SetProgressBar(Progress);
          wtSiteDetect.ThreadStateLabel = ProgressText;
          wtSiteDetect.ArticleResult = ArticleResult;
          wtSiteDetect.LatestArticleTimeLabel = LatestArticleTimeLabel;
          wtSiteDetect.ProductResult = ProductResult;
          wtSiteDetect.LatestProductTimeLabel = LatestProductTimeLabel;
          wtSiteDetect.KeywordDensityTB = KeywordDensityTB;
          wtSiteDetect.BaiduSnapShot = BaiduSnapShot;
          wtSiteDetect.Form = this;
        }

        #region 检测功能

        /// <summary>
        /// The same button toggles the scan: while the worker is idle it resets and starts a run,
        /// and while busy it stops it.
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        { if (!wtSiteDetect.IsBusy)
          {  wtSiteDetect.WebDomain=MainWindow.clientInfo.DomainName;
             // The progress bar is handed over again before each run, so the worker has it even if
             // it was cleared or replaced.
             wtSiteDetect.SetProgressBar(Progress);
             // Results from the previous run are cleared first so stale text is not shown beside
             // new results.
             ArticleResult.Text = "";
             LatestArticleTimeLabel.Content = "";
             ProductResult.Text = "";
             LatestProductTimeLabel.Content = "";
             KeywordDensityTB.Text = "";
             BaiduSnapShot.Text = "";
             wtSiteDetect.Start();
          }
          else
          { wtSiteDetect.Stop();
          }
        }
        /// <summary>
        /// Runs the check and then updates the status text and the storyboard. The stop and pause
        /// are queued only after ScanThreadMain returns, so the animation keeps running for the
        /// whole scan.
        /// </summary>
        private void ScanThread()
        { Storyboard ScanAnimation = FindResource("LoadHeadStoryboard") as Storyboard;
          ProgressText.Dispatcher.BeginInvoke(new Action(() => { ProgressText.Content = "正在检测，请稍后..."; }));
          ScanThreadMain();
          ScanAnimation.Dispatcher.BeginInvoke(new Action(() => { ScanAnimation.Stop(); }), null);
          ProgressText.Dispatcher.BeginInvoke(new Action(() => { ProgressText.Content = "检测完毕..."; }));
          ScanAnimation.Dispatcher.BeginInvoke(new Action(() => { ScanAnimation.Pause(); }), null);
        }
        /// <summary>
        /// Score adds up to four parts: articles up to 25 (5 or 10 for count plus 15, 10 or 5 for
        /// recency), products up to 25, three keyword densities at 9 or 5 each, and the Baidu
        /// snapshot at 23 or 10. The top total is 25 + 25 + 27 + 23 = 100.
        /// </summary>
        private void ScanThreadMain()
        { int Score = 0;
          string WebDomain = MainWindow.clientInfo.DomainName;
          #region 检测网页网站是否正常,是否更新文章和产品
          //检测网站并计算排名指数
          int ArticleCount = 0;
          // Now is only a default and is kept when no Article row arrives.
          DateTime LatestArticleTime = DateTime.Now;
          int ProductCount = 0;
          DateTime LatestProductTime = DateTime.Now;
          // One slot for each of the three keyword rows handled below.
          string[] KeywordDensity = new string[3];
          ServerResult result = CMSClientService.DetectSite(WebDomain);
          if (result.Data != null)
          { DataSet ds = result.Data as DataSet;
            //如果检测到文章或者产品
            if (ds.Tables.Contains("ArticleProduct"))
            { DataTable dt = ds.Tables["ArticleProduct"];
              // Each row holds a kind in column 0, a count in column 1 and the latest update time
              // in column 2.
              foreach (DataRow dr in dt.Rows)
              {
                #region 以下算法，是排名指数的算法
                //如果是文章,文章超过10篇10分，否则5分
                if (dr[0].ToString() == "Article")
                { ArticleCount = Convert.ToInt32(dr[1]);
                  LatestArticleTime = Convert.ToDateTime(dr[2]);
                  // 12 articles give 10 points and 9 articles give 5.
                  Score += ArticleCount < 10 ? 5 : 10;
                  //最近更新时间，30天内的15分，90天内10分，其它5分
                  double LatestArticleDay = (DateTime.Now.Subtract(LatestArticleTime)).TotalDays;
                  // An article last updated 45 days ago misses the 30-day band and gets 10 points.
                  if (LatestArticleDay < 30)
                      Score += 15;
                  else if (LatestArticleDay < 90)
                      Score += 10;
                  else
                      Score += 5;
                  Progress.Dispatcher.BeginInvoke(new Action(() => { Progress.Value = 1; }));
                  // The lambda reads ArticleCount and LatestArticleTime when the dispatcher runs
                  // it, not when it is queued. LatestDay is rounded by Convert.ToInt32, and its
                  // 10-day limit differs from the 30-day scoring band: 9.6 days rounds to 10 and
                  // gives the "no update for 10 days" text.
                  ArticleResult.Dispatcher.BeginInvoke(new Action(() => { int LatestDay = Convert.ToInt32((DateTime.Now.Subtract(LatestArticleTime)).TotalDays);
                                                                          if (ArticleCount > 0)
                                                                          { ArticleResult.Text = "总共有" + ArticleCount.ToString() + "篇文章，";
                                                                            if (LatestDay < 10)
                                                                                ArticleResult.Text = ArticleResult.Text + "新闻更新状态正常。最近一次更新";
                                                                            else
                                                                                ArticleResult.Text = ArticleResult.Text + "已经有" + LatestDay.ToString() + "天没有更新文章，最近一次更新";
                                                                          }
                                                                          else
                                                                            ArticleResult.Text = "您还没有添加文章。";
                                                                        }));
                  // The date is shown only when there are articles, but the suggestion line is
                  // added in both cases.
                  LatestArticleTimeLabel.Dispatcher.BeginInvoke(new Action(() => { if (ArticleCount > 0)
                                                                                      LatestArticleTimeLabel.Content = "发生在" + LatestArticleTime.ToString("yyyy年MM月dd日");
                                                                                   else
                                                                                      LatestArticleTimeLabel.Content = "";
                                                                                   LatestArticleTimeLabel.Content = LatestArticleTimeLabel.Content + "     " + Common.ProductConfig.ProductInfo.ProductNameCN+ "建议您：原创的新闻更有利于提升排名！";
                                                                                 }));
                  // The pause spaces out the stages so each progress step stays visible.
                  Thread.Sleep(500);
                }
                //如果是产品,产品超过10篇10分，否则5分 
                if (dr[0].ToString() == "Product")
                { ProductCount = Convert.ToInt32(dr[1]);
                  LatestProductTime = Convert.ToDateTime(dr[2]);
                  Score += ProductCount < 10 ? 5 : 10;
                  //最近更新时间，30天内的15分，90天内10分，其它5分
                  double LatestProductDay = (DateTime.Now.Subtract(LatestProductTime)).TotalDays;
                  if (LatestProductDay < 30)
                      Score += 15;
                  else if (LatestProductDay < 90)
                      Score += 10;
                  else
                      Score += 5;
                  Progress.Dispatcher.BeginInvoke(new Action(() => { Progress.Value = 2; }));
                  // Works like the article text above: values are read at run time and the day
                  // count is rounded before it is compared with 10.
                  ProductResult.Dispatcher.BeginInvoke(new Action(() => { int LatestDay = Convert.ToInt32((DateTime.Now.Subtract(LatestProductTime)).TotalDays);
                                                                          if (ProductCount > 0)
                                                                          { ProductResult.Text = "总共有" + ProductCount.ToString() + "件产品，";
                                                                            if (LatestDay < 10)
                                                                                ProductResult.Text = ProductResult.Text + "产品更新状态正常。最近一次更新";
                                                                            else
                                                                                ProductResult.Text = ProductResult.Text + "已经有" + LatestDay.ToString() + "天没有更新产品，最近一次更新";
                                                                          }
                                                                          else
                                                                            ProductResult.Text = "您还没有添加产品。";
                                                                        }));
                  LatestProductTimeLabel.Dispatcher.BeginInvoke(new Action(() => { if (ProductCount > 0)
                                                                                      LatestProductTimeLabel.Content = "发生在" + LatestProductTime.ToString("yyyy年MM月dd日");
                                                                                   else
                                                                                      LatestProductTimeLabel.Content = "";
                                                                                   LatestProductTimeLabel.Content = LatestProductTimeLabel.Content + "     " + Common.ProductConfig.ProductInfo.ProductNameCN + "建议您：完善的内容和区域推广能很有效的为你推广产品！";
                                                                                }));
                  // The pause gives the product stage the same spacing as the article stage.
                  Thread.Sleep(500);
                } 
                #endregion            
              }
            }
            if (ds.Tables.Contains("KeywordDensity"))
            {
              #region 关键词密度的算法
              DataTable dt = ds.Tables["KeywordDensity"];
              // Only a table of exactly three rows is scored; otherwise no density points are
              // added and the keyword text is left empty.
              if (dt.Rows.Count == 3)
              { double Density = 0;
                //计算是否关键词密度在合理范围，是则得9分，否则为5分
                for (int j = 0; j < dt.Rows.Count; j++)
                { Density = Convert.ToDouble(dt.Rows[j][1]);
                  // Formatting to three decimals and parsing back rounds the value and drops
                  // trailing zeros: 3.14159 shows as 3.142 and 2.5 as 2.5.
                  KeywordDensity[j] = dt.Rows[j][0].ToString() + "：" + Convert.ToDouble(Density.ToString("0.000")) + "%";
                  // The range is inclusive, so 2 and 8 each earn 9 points, while 1.5 earns 5.
                  if (Density >= 2 && Density <= 8)
                      Score += 9;
                  else
                      Score += 5;
                }
                Progress.Dispatcher.BeginInvoke(new Action(() => { Progress.Value = 3; }));
                KeywordDensityTB.Dispatcher.BeginInvoke(new Action(() => { KeywordDensityTB.Text = KeywordDensity[0];
                                                                           KeywordDensityTB.Text = KeywordDensityTB.Text + "    " + KeywordDensity[1];
                                                                           KeywordDensityTB.Text = KeywordDensityTB.Text + "    " + KeywordDensity[2];
                                                                         }));
                // This reminder is shown whatever the three densities are.
                DensitySuggest.Dispatcher.BeginInvoke(new Action(() => { DensitySuggest.Content = Common.ProductConfig.ProductInfo.ProductNameCN+"提醒您：关键词密度太高，将不利于搜索引擎优化"; }));
                Thread.Sleep(500);
              }
              #endregion
            }
          }
          #endregion
          #region 关键词百度快照检测
          // The site: query asks Baidu to list pages it has indexed for this domain.
          string url = "http://www.baidu.com/baidu?word=site:"+WebDomain;
          string strhtml = HttpUtil.QueryString(url, null);
          // Singleline lets the match cross line breaks. SnapDate takes the text after the first
          // slash inside the span, with spaces trimmed at both ends.
          Regex rgx = new Regex("<span class=\"g\">.*?/ *(?<SnapDate>.*?) *</span>", RegexOptions.Singleline);
          MatchCollection mc = rgx.Matches(strhtml);
          string strTime;
          // Starting 30 days back means that no usable match counts as older than 7 days and
          // scores 10.
          DateTime dtBaidu=DateTime.Now.AddDays(-30);
          if (mc.Count > 0)
          { for (int i = 0; i < mc.Count; i++)
            { if (mc[i].Value.ToLower().Contains(WebDomain.ToLower()) && mc[i].Groups["SnapDate"].Length > 0)
              { strTime = mc[i].Groups["SnapDate"].Value.Replace("&nbsp;","");
                // Text that is not a readable date gives DateTime.MinValue, which scores as stale.
                DateTime.TryParse(strTime, out dtBaidu);
                break;
              }
            }
          }
          else
            strTime = "";
          // A snapshot no more than 7 days old earns 23 points; anything older earns 10.
          if ((DateTime.Now.Subtract(dtBaidu)).TotalDays <= 7)
              Score += 23;
          else
              Score += 10;
          // Progress 4 marks the last stage after the Baidu check.
          Progress.Dispatcher.BeginInvoke(new Action(() => { Progress.Value = 4; }));
          Thread.Sleep(500);
          #endregion
        }

        /// <summary>
        /// Process.Start opens the URL in the system's default handler for web links.
        /// </summary>
        private void CompanyUrl_Click(object sender, RoutedEventArgs e)
        { System.Diagnostics.Process.Start(CompanyUrl.NavigateUri.ToString());
        }
        #endregion

    }
}
