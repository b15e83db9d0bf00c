/*
 * Checks where a site's domain appears in search results for each of its keywords on one search
 * engine, and lists the ranks found. Start looks up the tab's controls by names built from
 * EngineName and binds ResultList to the result list. DoWork reports -2, loads keywords through
 * GetKeywordInfo, empties ThreadResultList and reports -1. It then runs GetKeywordOrder for every
 * keyword and selected engine, appending a snapshot and reporting its index. OnProgressChanged
 * runs on the UI thread, uses these codes to update the state label and progress bar, and copies
 * only found ranks into ResultList, which ExportToExcel can save as tab-separated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WebServiceLib;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using System.Web;
using System.Threading;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Net.Cache;
using static Common.ProductConfig;

namespace EVSAREL
{
    public class KeywordOrderThread : WorkThread
    {
        #region STATIC VARIABLES

        /// <summary>
        /// Shared by all instances and keyed by engine name; each entry is both the query template
        /// and, during a search, the object whose result fields GetKeywordOrder overwrites.
        /// </summary>
        public static Dictionary<string, KeywordOrderInfo> EngineList;

        /// <summary>
        /// Builds the table only on the first call; later calls leave it as it is.
        /// </summary>
        public static void InitEngineList()
        {
            if (EngineList == null)
            {
                EngineList = new Dictionary<string, KeywordOrderInfo>();

                // In these URLs {0} is the encoded keyword and {1} the page number, sometimes
                // followed by a literal digit: with "pn={1}0", page index 2 yields pn=20, a result
                // offset of ten per page.
                EngineList.Add("Baidu", new KeywordOrderInfo("百度",
                                                             Encoding.UTF8,
                                                             "http://www.baidu.com/s?wd={0}&pn={1}0",
                                                             @"<a[^>]*class=\""(c-showurl|g)\""[^>]*>.*?</a>",
                                                             0,
                                                             10
                                                             )
                                );

                EngineList.Add("BaiduMobile", new KeywordOrderInfo(
                                                                    "百度移动",
                                                                    Encoding.UTF8,
                                                                    "http://m.baidu.com/s?word={0}&pn={1}0",
                                                                    @"<div class=""c-showurl[^""]*"">.*?</div>",
                                                                    0,
                                                                    10
                                                                    )
                                );

                // A StartPageNo of 1 is for engines whose page parameter starts at 1 rather than
                // 0.
                EngineList.Add("Haosou", new KeywordOrderInfo(
                                                                "360搜索",
                                                                Encoding.UTF8,
                                                                "http://www.so.com/s?q={0}&pn={1}",
                                                                @"class=""res-list.*?"">.*?</li>", 1,
                                                                10
                                                                )
                                );

                EngineList.Add("HaosouMobile", new KeywordOrderInfo(
                                                                    "360移动",
                                                                    Encoding.UTF8,
                                                                    @"http://m.so.com/nextpage?q={0}&pn={1}",
                                                                    @"class=""res-show-url"">.*?</cite>",
                                                                    1,
                                                                    10
                                                                    )
                                );

                EngineList.Add("Sogou", new KeywordOrderInfo(
                                                                "搜狗",
                                                                Encoding.UTF8,
                                                                "http://www.sogou.com/web?query={0}&page={1}",
                                                                @"<cite id=.*?>.*?</cite>",
                                                                1,
                                                                10
                                                                )
                                );

                EngineList.Add("SogouMobile", new KeywordOrderInfo(
                                                                    "搜狗移动",
                                                                    Encoding.UTF8,
                                                                    "http://wap.sogou.com/web/searchList.jsp?pg=webSearchList&p={1}&keyword={0}",
                                                                    @"<span class=""site"">.*?</span>",
                                                                    1,
                                                                    10
                                                                    )
                                );

                // Here the literal 1 after {1} makes page index 1 give first=11, the first result
                // of the second page.
                EngineList.Add("Bing", new KeywordOrderInfo(
                                                            "必应",
                                                            Encoding.UTF8,
                                                            "http://cn.bing.com/search?q={0}&first={1}1",
                                                            @"<cite>.*?</cite>",
                                                            0,
                                                            10
                                                            )
                                );

                EngineList.Add("ShenmaMobile", new KeywordOrderInfo(
                                                            "神马搜索",
                                                            Encoding.UTF8,
                                                            "http://m.sm.cn/s?q={0}&page={1}",
                                                            @"class=""other"">.*?</div>",
                                                            1,
                                                            10
                                                            )
                                );
            }
        }
        #endregion

        #region PRIVATE FIELDS
        /// <summary>
        /// Bound to the tab's result list in Start; holds only results whose rank was found.
        /// </summary>
        public ObservableCollection<KeywordOrderInfo> ResultList;
        /// <summary>
        /// Filled on the worker thread with one snapshot per keyword and engine pair; a progress
        /// code equal to an index tells the UI which entry to read.
        /// </summary>
        public List<KeywordOrderInfo> ThreadResultList;
        /// <summary>
        /// Holds at most the one engine chosen in the constructor, and is empty when that name has
        /// no entry in EngineList.
        /// </summary>
        public List<KeywordOrderInfo> SelectEngineList;
        /// <summary>
        /// Refilled by GetKeywordInfo with unique keywords, in the order they are first seen.
        /// </summary>
        public List<String> SelectKeywordList = new List<string>();
        public List<String> BaiduAeraKeywordList = new List<string>();
        public string WebDomain;
        bool KeywordsGot;
        protected string ErrorStr = "";
        bool IncludeArea = true;
        bool SingleEngineSearch = true;//针对单个域名一次性搜索所有关键词 还是所有引擎
        public TabItem TabUI;
        public string EngineName;
        #endregion

        #region CTOR
        public KeywordOrderThread(string engineName)
        {
            InitEngineList();
            this.ResultList = new ObservableCollection<KeywordOrderInfo>();
            this.ThreadResultList = new List<KeywordOrderInfo>();
            this.SelectEngineList = new List<KeywordOrderInfo>();
            this.EngineName = engineName;
            // An unknown engine name leaves SelectEngineList empty, so DoWork runs no queries.
            if (EngineList.ContainsKey(EngineName))
            {
                SelectEngineList.Add(EngineList[EngineName]);
            }
        }

        public override bool Start()
        {
            // Controls are looked up only after base.Start reports that a run was started.
            bool result = base.Start();
            if (result)
            {
                // Controls are found by a prefix plus EngineName, so the tab must define Scan_,
                // State_, Progress_ and Result_ elements and an ST_ resource for this engine.
                scanButton = TabUI.FindName("Scan_" + this.EngineName) as Button;
                stateLabel = TabUI.FindName("State_" + this.EngineName) as Label;
                progressBar = TabUI.FindName("Progress_" + this.EngineName) as ProgressBar;
                storyBoard = TabUI.FindResource("ST_" + this.EngineName) as Storyboard;
                this.resultList = TabUI.FindName("Result_" + this.EngineName) as ItemsControl;
                this.resultList.ItemsSource = this.ResultList;
                storyBoard.Begin();
                stateLabel.Content = "开始检测";
                scanButton.Content = "停止检测";
                progressBar.Value = 0;
            }
            return result;
        }

        public override bool Stop()
        {
            bool result = base.Stop();
            if (result)
            {
                // The button stays disabled until OnRunWorkerCompleted re-enables it, so it cannot
                // be pressed again while the cancel request is pending.
                scanButton.IsEnabled = false;
                stateLabel.Content = "正在中止，请稍候...";
            }
            return result;
        }

        public void ExportToExcel()
        {
            // Export is refused while a check runs, because ResultList is still being filled from
            // progress reports.
            if (!this.IsBusy)
            {
                if (this.ResultList.Count <= 0)
                {
                    MessageBox.Show("无排名数据可导出！", "错误", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Title = "导出文件";
                dlg.Filter = "Excel文件(*.xls)|*.xls";
                // The suggested file name joins the domain, with its dots removed, and the first
                // result's engine name.
                dlg.FileName = MainWindow.clientInfo.DomainName.Replace(".", "") + "关键字" + this.ResultList[0].EngineName + "排名.xls";
                var dialogResult = dlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        string f = dlg.FileName;
                        StringBuilder builder = new StringBuilder();
                        // The writer is closed whether or not writing throws; on a failure the
                        // catch shows the failure message.
                        using (StreamWriter sw = new StreamWriter(f, false, Encoding.Unicode))
                        {
                            // Each row holds keyword, engine, rank text and result page URL
                            // separated by tabs; Encoding.Unicode writes the file as UTF-16 text.
                            builder.AppendLine("关键词\t引擎名称\t排名情况\t排名详情");
                            for (int i = 0; i < ResultList.Count; i++)
                            {
                                builder.AppendLine(ResultList[i].Keyword + "\t" + ResultList[i].EngineName + "\t" + ResultList[i].FindInfo + "\t" + ResultList[i].FindPageUrl);
                            }
                            sw.Write(builder.ToString());
                        }
                        MessageBox.Show("文件已导出至" + f + "！", "导出文件", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("保存失败！", "导出文件", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            else
            {
                MessageBox.Show("检测正在进行！", "请稍后", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Progress codes: -2 means keywords are being fetched, -1 that the keyword list is ready,
        /// and 0 or more is the index of a new entry in ThreadResultList.
        /// </summary>
        protected override void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // startpage stays 0, so the check below only requires a non-empty keyword list.
            int startpage = 0;
            // 普通状态的
            if (e.ProgressPercentage >= 0)
            {
                if (e.ProgressPercentage < ThreadResultList.Count)
                {
                    // Names the keyword of the next pair to be checked, which is (p + 1) / E with
                    // integer division for index p and E engines: with two engines index 1 gives
                    // keyword 1, and with one engine index 0 gives keyword 1.
                    int keywordIndex = (e.ProgressPercentage + 1 + SelectEngineList.Count) / SelectEngineList.Count - 1;
                    // Clamped so that the last result does not point past the final keyword.
                    keywordIndex = Math.Min(keywordIndex, SelectKeywordList.Count - 1);
                    if (startpage <= SelectKeywordList.Count - 1)
                        stateLabel.Content = "正在检测关键字[" + SelectKeywordList[keywordIndex] + "]的排名，请稍候...";
                    // Index p means p + 1 pairs are done; the value is capped at the maximum set
                    // at the -1 step.
                    progressBar.Value = Math.Min(e.ProgressPercentage + 1, progressBar.Maximum);
                }
                // An empty FindInfo means not found and the failure marker means the query failed;
                // neither kind is listed.
                if (ThreadResultList[e.ProgressPercentage].FindInfo != "" && ThreadResultList[e.ProgressPercentage].FindInfo != "获取失败")
                {
                    ResultList.Add(this.ThreadResultList[e.ProgressPercentage]); //有结果才加入列表
                }
            }
            else if (e.ProgressPercentage == -2)
            {
                stateLabel.Content = "正在获取关键字信息，请稍候...";
            }
            else if (e.ProgressPercentage == -1)
            {

                // ThreadResultList was emptied by the worker before it reported -1.
                ResultList.Clear();
                // One progress unit per keyword and engine pair: for example, 5 keywords with 1
                // engine give a maximum of 5.
                progressBar.Maximum = SelectKeywordList.Count * SelectEngineList.Count;
                if (SelectKeywordList.Count > 0)
                    stateLabel.Content = "正在检测关键字[" + SelectKeywordList[0] + "]的排名，请稍候...";
                return;
            }
        }

        /// <summary>
        /// BackgroundWorker raises completion after a finished, cancelled or failed run, so the
        /// controls are restored in each case.
        /// </summary>
        protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(sender, e);
            scanButton.Content = "开始检测";
            scanButton.IsEnabled = true;
            stateLabel.Content = "检测完毕";
        }

        protected override object DoWork(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool Cancelled = false;
            // Tells the UI that keyword fetching has begun, which can take several retries.
            backgroundworker.ReportProgress(-2);
            // Product names are always included as keywords here; area combinations follow the
            // IncludeArea field.
            KeywordsGot = GetKeywordInfo(true, IncludeArea);
            // If keywords cannot be fetched, no -1 is reported and the run ends with ErrorStr set.
            if (KeywordsGot)
            {
                Trace.WriteLine("获取关键词信息");
                // ThreadResultList is emptied here, on the worker, so a result added before the UI
                // runs its -1 reset is kept; the posted updates run in order, so ResultList is
                // cleared before the first result index arrives.
                this.ThreadResultList.Clear();
                backgroundworker.ReportProgress(-1);
                Trace.WriteLine("SelectKeywordList.Count=" + SelectKeywordList.Count);
                for (int i = 0; i < SelectKeywordList.Count; i++)
                {
                    for (int j = 0; j < SelectEngineList.Count; j++)
                    {
                        // Each call queries the engine and returns a copy of its result, so later
                        // calls cannot change entries already stored.
                        KeywordOrderInfo findresult = GetKeywordOrder(SelectEngineList[j], SelectKeywordList[i]);
                        // Cancellation is checked after each query, so a query in progress
                        // completes and its result is discarded; e.Cancel marks the run as
                        // cancelled for the completion handler.
                        if (backgroundworker.CancellationPending)
                        {
                            e.Cancel = true;
                            Cancelled = true;
                            break;
                        }
                        // SingleEngineSearch is set to true in its declaration and never changed
                        // here, so every completed pair is stored and reported.
                        if (SingleEngineSearch)
                        {
                            this.ThreadResultList.Add(findresult);
                            // The reported value is the index of the entry just added, which
                            // OnProgressChanged reads back.
                            backgroundworker.ReportProgress(ThreadResultList.Count - 1);
                        }
                    }
                    // The inner break only leaves the engine loop; this one stops the keyword
                    // loop.
                    if (Cancelled)
                    {
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 取得关键字信息
        /// </summary>
        /// <param name="IncludeLongWord">是否包含带长尾词的关键字</param>
        /// <param name="IncludeArea">是否包含带地区的关键字</param>
        /// <returns>获取成功放回true,失败false</returns>
        public bool GetKeywordInfo(bool IncludeLongWord, bool IncludeArea)
        {
            List<String> keywordList = new List<string>();
            List<String> areaList = new List<string>();
            int maxretrydo = 3;
            int retrycount = 0;
            // Up to three attempts, with a 3-second wait after each failed attempt except the
            // last.
            while (retrycount < maxretrydo)
            {
                ServerResult result = CMSClientService.GetKeywords(WebDomain);
                if (result.Data != null)
                {
                    DataSet dset = (DataSet)result.Data;
                    keywordList.Clear();
                    areaList.Clear();

                    #region 处理DataTable
                    if (dset.Tables.Contains("Keywords"))
                    {
                        DataTable keywordTable = dset.Tables["Keywords"];
                        string str;
                        string[] strarry;
                        foreach (DataRow row in keywordTable.Rows)
                        {
                            str = row[0].ToString();
                            // A cell may hold several keywords separated by ASCII or full-width
                            // commas: "a,b，c" gives a, b and c, and empty pieces are dropped.
                            if (str.Contains(",") || str.Contains("，"))
                            {
                                strarry = str.Split((",，").ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                foreach (string s in strarry)
                                    keywordList.Add(s);
                            }
                            else
                                keywordList.Add(str);
                        }
                    }

                    if (dset.Tables.Contains("Area"))
                    {
                        DataTable areaTable = dset.Tables["Area"];
                        foreach (DataRow row in areaTable.Rows)
                        {
                            areaList.Add(row[0].ToString());
                        }
                    }

                    // Duplicates are dropped, keeping the position of the first occurrence.
                    SelectKeywordList.Clear();
                    foreach (String str in keywordList)
                    {
                        if (!this.SelectKeywordList.Contains(str))
                            SelectKeywordList.Add(str);
                    }

                    // Product names are appended as extra keywords when not already present.
                    if (IncludeLongWord)
                    {
                        foreach (DataRow row in dset.Tables["Products"].Rows)
                        {
                            string name = row[0].ToString();
                            if (!SelectKeywordList.Contains(name))
                                SelectKeywordList.Add(name);
                        }
                    }

                    if (IncludeArea)
                    {
                        foreach (DataRow row in dset.Tables["Products"].Rows)
                        {
                            string name = row[0].ToString();
                            // A product whose second column is 1 gets no area variants; any other
                            // value pairs it with every area as the area text followed by the
                            // product name, so area X and product Y give XY.
                            bool rowisall = Convert.ToInt32(row[1]) == 1;
                            if (!rowisall)
                            {
                                #region 检查地区
                                foreach (string s in areaList)
                                {
                                    if (!SelectKeywordList.Contains(s + name))
                                        SelectKeywordList.Add(s + name);
                                }
                                #endregion
                            }
                        }
                    }

                    // Returns true as soon as a reply with data arrives, even if it yields no
                    // keywords.
                    return true;
                    #endregion
                }
                else
                {
                    // Set on each failed attempt and left in place after the final one.
                    ErrorStr = "暂时无法获取关键字信息，请稍后重试";
                    retrycount++;
                    if (retrycount >= maxretrydo)
                        break;
                    Thread.Sleep(3000);
                }

            }
            return false;
        }

        /// <summary>
        /// 验证用
        /// </summary>
        /// <param name="KeywordInfo"></param>
        /// <param name="Keyword"></param>
        /// <returns></returns>
        KeywordOrderInfo GetKeywordOrder(KeywordOrderInfo KeywordInfo, string Keyword)
        {
            // Writes the keyword and the result into KeywordInfo, which is the shared EngineList
            // entry, and returns a copy of it.
            Trace.WriteLine("GetKeywordOrder 开始");
            string content = "";
            Regex lResultRegex;
            MatchCollection mc;
            string strurl = "";
            KeywordInfo.Keyword = Keyword;
            // The page text is lower-cased before it is searched, so the domain is too.
            string domain = WebDomain.ToLower();
            string pty1 = domain;
            string pty2 = domain;
            // Used only for matches that start with a div element.
            string pty3 = "http://" + domain;
            if (domain.StartsWith("www."))
            {
                pty1 = ">" + domain.Substring(4);
                pty2 = ">" + domain;
            }
            try
            {
                bool found = false;
                // The page size picks the strategy: 10 means up to five result pages fetched one
                // by one, 50 means a single page scanned in blocks of ten, and any other size
                // finds nothing.
                if (KeywordInfo.PageSize == 10)
                {
                    // Stops at the first page with a match; the 200 ms pause spaces out the
                    // requests.
                    for (int i = 0; i < 5; i++)
                    {
                        Thread.Sleep(200);
                        // The page parameter is i plus the engine's StartPageNo, so an engine
                        // starting at 1 is asked for pages 1 to 5.
                        strurl = String.Format(KeywordInfo.LinkUrl, HttpUtility.UrlEncode(Keyword), i + KeywordInfo.StartPageNo);
                        content = HttpUtil.QueryString(strurl, null);
                        // Singleline lets . span line breaks, so one result entry may cover
                        // several lines of HTML.
                        lResultRegex = new Regex(KeywordInfo.HtmlPath, RegexOptions.Singleline);
                        mc = lResultRegex.Matches(content);
                        if (mc.Count > 0)
                        {
                            for (int j = 0; j < mc.Count; j++)
                            {
                                // The first matching entry decides the rank: the third match on
                                // the second page gives page 2, entry 3.
                                if ((mc[j].Value.ToLower().Contains(pty1) ||
                                     mc[j].Value.ToLower().Contains(pty2)
                                     ) || (
                                     mc[j].Value.ToLower().StartsWith("<div")
                                     && mc[j].Value.ToLower().Contains(pty3)))// 部分搜索引擎在广告位置生成div
                                {
                                    KeywordInfo.FindPageNo = (i + 1).ToString();
                                    KeywordInfo.FindOrderNo = (j + 1).ToString();
                                    KeywordInfo.FindInfo = "第" + KeywordInfo.FindPageNo + "页 第" + KeywordInfo.FindOrderNo + "条";
                                    KeywordInfo.FindPageUrl = strurl;
                                    Trace.WriteLine(KeywordInfo.FindInfo);
                                    Trace.WriteLine(KeywordInfo.FindPageUrl);
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found)
                            break;
                    }
                }
                else
                    if (KeywordInfo.PageSize == 50)
                    {
                        Thread.Sleep(3000);
                        // Only the keyword is formatted into the URL here.
                        strurl = String.Format(KeywordInfo.LinkUrl, HttpUtility.UrlEncode(Keyword));
                        content = HttpUtil.QueryString(strurl, null);
                        lResultRegex = new Regex(KeywordInfo.HtmlPath, RegexOptions.Singleline);
                        mc = lResultRegex.Matches(content);
                        if (mc.Count > 0)
                        {
                            for (int i = 0; i < mc.Count; i++)
                            {
                                if (mc[i].Value.ToLower().Contains(pty1))// 只需要主域名
                                {
                                    // Position i counts across the single page: i = 23 gives page
                                    // 3, entry 4.
                                    KeywordInfo.FindPageNo = ((i - i % 10) / 10 + 1).ToString();
                                    KeywordInfo.FindOrderNo = (i % 10 + 1).ToString();
                                    KeywordInfo.FindInfo = "第" + KeywordInfo.FindPageNo + "页 第" + KeywordInfo.FindOrderNo + "条";
                                    // The stored URL is rewritten to the ten-per-page form when
                                    // its query contains num=50.
                                    KeywordInfo.FindPageUrl = strurl.Replace("num=50", "num=10");
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }

                // Not found is recorded as empty strings, which OnProgressChanged leaves out of
                // ResultList.
                if (!found)
                {
                    KeywordInfo.FindPageNo = "";
                    KeywordInfo.FindOrderNo = "";
                    KeywordInfo.FindInfo = "";
                    KeywordInfo.FindPageUrl = "";
                }
            }
            catch
            {
                // Any exception from the request or the regex sets the failure marker, which is
                // also kept out of ResultList.
                KeywordInfo.FindPageNo = "获取失败";
                KeywordInfo.FindOrderNo = "";
                KeywordInfo.FindInfo = "获取失败";
                KeywordInfo.FindPageUrl = "";
            }
            Trace.WriteLine("GetKeywordOrder 结束");
            // Returns a copy, because the next call for this engine overwrites KeywordInfo.
            return new KeywordOrderInfo(KeywordInfo);
        }
        #endregion
    }
}
