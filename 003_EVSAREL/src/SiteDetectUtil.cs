/*
 * Runs single website checks for a domain and reports each as a SiteDetectResult holding a display
 * name, an info text and a Success, Warn or Failed verdict. Every public check has the
 * DetectDelegate shape: it takes the domain as an object, casts it to string, starts from Success
 * with empty info and downgrades the verdict as problems turn up. Most checks fetch the site over
 * plain HTTP, directly with HttpWebRequest or through the private helpers HttpStatus, ContentMatch
 * and ContentFound. Others ping a host, scrape search-engine result pages or query
 * CMSServerService. Failures inside a check become a result instead of an exception for the
 * caller.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.NetworkInformation;
using WebServiceLib;

namespace EVSAREL
{
    /// <summary>
    /// 检测网站的工具类
    /// </summary>
    public static class SiteDetectUtil
    {
         /// <summary>
         /// The domain fills {0}; BaiduShoulu, BaiduSiteFirst and BaiduSiteCount all fetch this
         /// site: search page, and their regex patterns depend on that page's markup.
         /// </summary>
         public const string BaiduSiteUrlFmt = "https://www.baidu.com/s?wd=site:{0}&tn=93745789_hao_pg&ssl_sample=hao_1";
        #region private method
        /// <summary>
        /// 获取HTTP状态码
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        private static int HttpStatus(string Url)
        {
            // Sends one request without following redirects, so a 301 or 302 comes back as that
            // code rather than the target's. Returns -1 when there is no HTTP reply at all, for
            // example a DNS failure, a timeout or a URL that WebRequest.Create rejects.
            try
            {
                HttpWebRequest request = WebRequest.Create(Url) as HttpWebRequest;
                request.AllowAutoRedirect = false;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                int Status = (int)response.StatusCode;
                response.Close();
                return Status;
            }
            catch (WebException E)
            {
                //4xx、5xx的应答以异常返回，取其状态码
                HttpWebResponse response = E.Response as HttpWebResponse;
                // Failures below HTTP, such as a refused connection, throw WebException with no
                // Response and map to -1 like other errors.
                if (response == null)
                {
                    return -1;
                }
                int Status = (int)response.StatusCode;
                response.Close();
                return Status;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 在目标HTML中查找出指定内容
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="Regex"></param>
        /// <returns></returns>
        private static bool ContentFound(string Url, string Regex)
        {
            // True when the pattern matches at least once in the page; a failed fetch is not
            // caught here and reaches the calling check's catch block.
            return ContentMatch(Url, Regex).Count > 0;
        }

        /// <summary>
        /// 在目标HTML中查找出指定内容
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="Regex"></param>
        /// <returns></returns>
        private static MatchCollection ContentMatch(string Url, string Regex)
        {
            //取网页失败时抛出异常，由检测项报告检测异常
            string m_content = HttpUtil.QueryString(Url, null);
            // Singleline lets . cross line breaks, so a pattern such as <div.*>.*?</div> can match
            // an element spread over many lines, and IgnoreCase matches tags in any case. The
            // parameter named Regex does not hide the type here, because new Regex is read in a
            // type context.
            Regex r = new Regex(Regex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return r.Matches(m_content);
      }
        #endregion

        #region 各检测项方法

        /// <summary>
        /// Every public check below fits this signature, taking the domain as object and returning
        /// its own result.
        /// </summary>
        public delegate SiteDetectResult DetectDelegate(object param);

        /// <summary>
        /// 返回状态码
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult HTTPStatus(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "HTTP状态码",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // Redirects are not followed, so a site whose plain-HTTP address redirects shows
                // 301 or 302 and gets Warn. A -1 from HttpStatus is also only Warn, with "-1" as
                // the info text.
                int Status = HttpStatus("http://" + Domain);
                r.DetectResultInfo = Status.ToString();
                if (Status != 200)
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                }
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }
        /// <summary>
        /// 根域名301至www域名
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult MovedPermanently(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "根域名是否301至www域名",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                if (Domain.StartsWith("www."))
                {
                    HttpWebRequest request = WebRequest.Create("http://" + Domain.Substring(4)) as
                        HttpWebRequest;
                    request.AllowAutoRedirect = false;
                    // A 4xx or 5xx answer from the bare domain throws WebException here and lands
                    // in the catch as Failed instead of Warn; a 302 reaches the else branch as
                    // Warn.
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    if (response.StatusCode == HttpStatusCode.MovedPermanently)
                    {
                        r.DetectResultInfo = "是";
                    }
                    else
                    {
                        r.DetectResultInfo = "否";
                        r.DetectResult = SiteDetectResultEnum.Warn;
                    }
                    response.Close();
                }
                else
                {
                    r.DetectResultInfo = "域名不合法";
                    r.DetectResult = SiteDetectResultEnum.Warn;
                }
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// robots.txt是否存在
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult RobotsExists(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "robots是否存在",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            string Url = "http://" + (Param as string) + "/robots.txt";
            // HttpStatus already turns every failure into -1, so this check has no try block. For
            // example, 200 gives "存在", 404 or a 301 redirect gives "不存在" with Warn, and -1 gives
            // Failed.
            int Status = HttpStatus(Url);
            if (Status == 200)
            {
                r.DetectResultInfo = "存在";
            }
            else if (Status == -1)
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            else
            {
                r.DetectResultInfo = "不存在";
                r.DetectResult = SiteDetectResultEnum.Warn;
            }
            return r;
        }

        /// <summary>
        /// 泛域名解析
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult ExtensiveDomain(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "泛域名解析",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
                try
                {
                string Domain = Param as string;
                if (Domain.StartsWith("www."))
                {
                    PingReply reply;
                    using (Ping p = new Ping())
                    {
                        reply = p.Send("ExtensiveDomain." + Domain.Substring(4));
                    }
                    // A name that resolves but whose host drops ICMP gives a TimedOut status, and
                    // so "否" with Warn.
                    if (reply.Status == IPStatus.Success)
                    {
                        r.DetectResult = SiteDetectResultEnum.Success;
                        r.DetectResultInfo = "是";
                    }
                    else
                    {
                        r.DetectResult = SiteDetectResultEnum.Warn;
                        r.DetectResultInfo = "否";
                    }
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Failed;
                    r.DetectResultInfo = "域名不合法";
                }
                }
                catch
                {
                    // Ping.Send throws PingException when the name cannot be resolved, which is
                    // the usual case without wildcard DNS, so exceptions here count as "否" with
                    // Warn rather than Failed.
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "否";
                }
                return r;
        }

        /// <summary>
        /// 百度是否收录
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult BaiduShoulu(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "百度是否收录",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // In the C# literal, \\\" becomes \" in the regex, which matches a plain double
                // quote. The site counts as indexed as soon as any div with class result-op
                // c-container appears; a page without one gives Warn.
                if (ContentFound(string.Format(BaiduSiteUrlFmt, Domain), "<div.*class=\\\"result-op c-container\\\".*>.*?</div>"))
                {
                    r.DetectResult = SiteDetectResultEnum.Success;
                    r.DetectResultInfo = "是";
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "否";
                }
            }
            catch
            {
                r.DetectResult = SiteDetectResultEnum.Failed;
                r.DetectResultInfo = "检测异常，请重试";
            }
            return r;
        }

        /// <summary>
        /// 百度Site是否第一
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult BaiduSiteFirst(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "百度Site是否第一",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // Two escape styles are mixed: \" puts a bare quote into the pattern and \\\" an
                // escaped one, and both match a double quote. The class must read exactly "result
                // c-container " with its trailing space, and only the block with id 2 is examined.
                // The check passes only when that block's matched text contains the domain string.
                MatchCollection Col = ContentMatch(string.Format(BaiduSiteUrlFmt,Domain), "<div.*class=\"result c-container \" id=\\\"2\\\".*>.*?</div>");
                if (Col.Count > 0)
                {
                    if (Col[0].Value.Contains(Domain))
                    {
                        r.DetectResult = SiteDetectResultEnum.Success;
                        r.DetectResultInfo = "是";
                    }
                    else
                    {
                        r.DetectResult = SiteDetectResultEnum.Warn;
                        r.DetectResultInfo = "否";
                    }
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "否";
                }
            }
            catch
            {
                r.DetectResult = SiteDetectResultEnum.Failed;
                r.DetectResultInfo = "检测异常，请重试";
            }
            return r;
        }

        /// <summary>
        /// 百度收录数
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult BaiduSiteCount(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "百度收录数",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;

                // First step: the first div whose class starts with result-op or c-border is taken
                // as the block holding the result count; no such div gives "否" with Warn.
                MatchCollection Col = ContentMatch(string.Format(BaiduSiteUrlFmt,Domain), "<div.*class=\\\"(result-op|c-border).*\\\".*>.*?</div>");
                if (Col.Count > 0)
                {
                    // Second step: without Singleline, the greedy Count group stays on one line,
                    // up to that line's last </b>. For example, <b style="color:#333">1,234</b>
                    // gives "1,234"; the commas are removed and 1234 is reported. Non-numeric text
                    // fails TryParse and gives Warn.
                    string pattern = "<b style=\"color:#333\">(?<Count>.*)</b>";
                    string html = Col[0].Value;

                    Regex m_reg = new Regex(pattern);
                    Match m_col = m_reg.Match(html);
                    // A count block that lacks the bold number is Failed, which is stricter than
                    // finding no block at all.
                    if (m_col.Success)
                    {
                        int Count = 0;
                        if (int.TryParse(m_col.Groups["Count"].Value.Replace(",", ""), out Count))
                        {
                            r.DetectResult = SiteDetectResultEnum.Success;
                            r.DetectResultInfo = Count.ToString();
                        }
                        else
                        {
                            r.DetectResult = SiteDetectResultEnum.Warn;
                            r.DetectResultInfo = "无收录数量";
                        }
                    }
                    else
                    {
                        r.DetectResult = SiteDetectResultEnum.Failed;
                        r.DetectResultInfo = "未检测到收录数量";
                    }
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "否";
                }
            }
            catch
            {
                r.DetectResult = SiteDetectResultEnum.Failed;
                r.DetectResultInfo = "检测异常，请重试";
            }
            return r;
        }

        /// <summary>
        /// 360收录
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult HaosouSiteCount(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "360收录",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // Same two steps as BaiduSiteCount, on the site: results of so.com: first the p
                // with class ws-total, then the number in the phrase 找到相关结果约…个 (about N results
                // found). For example, 约12,300个 yields "12,300" and is reported as 12300. No
                // ws-total paragraph gives Warn, while a paragraph without that phrase gives
                // Failed.
                MatchCollection Col = ContentMatch("http://www.so.com/s?q=site:" + Domain, "<p.*class=\\\"(ws-total)\\\".*>.*?</p>");
                if (Col.Count > 0)
                {
                    string pattern = "找到相关结果约(?<Count>.*)个";
                    string html = Col[0].Value;

                    Regex m_reg = new Regex(pattern);
                    Match m_col = m_reg.Match(html);

                    if (m_col.Success)
                    {
                        int Count = 0;
                        if (int.TryParse(m_col.Groups["Count"].Value.Replace(",", ""), out Count))
                        {
                            r.DetectResult = SiteDetectResultEnum.Success;
                            r.DetectResultInfo = Count.ToString();
                        }
                        else
                        {
                            r.DetectResult = SiteDetectResultEnum.Warn;
                            r.DetectResultInfo = "无收录数量";
                        }
                    }
                    else
                    {
                        r.DetectResult = SiteDetectResultEnum.Failed;
                        r.DetectResultInfo = "未检测到收录数量";
                    }
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "否";
                }
            }
            catch
            {
                r.DetectResult = SiteDetectResultEnum.Failed;
                r.DetectResultInfo = "检测异常，请重试";
            }
            return r;
        }

        /// <summary>
        /// 图片有alt标签
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult IndexImgAlt(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "图片alt标签是否完善",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // Balancing groups: each <img pushes an Open capture, each following > pops one,
                // and (?(Open)(?!)) rejects a match that still has an <img open before </a>. The
                // pattern therefore matches <a> elements whose content is only img tags and text,
                // and also empty <a ...></a> elements. The text tested for alt= includes the <a>
                // tag itself, so an alt on the anchor also counts.
                MatchCollection Col = ContentMatch("http://" + Domain, "<a[^>]*>(((?'Open'<img)[^<>]*)+((?'-Open'>)[^<>]*)+)*(?(Open)(?!))</a>");
                if (Col.Count > 0)
                {
                    r.DetectResult = SiteDetectResultEnum.Success;
                    r.DetectResultInfo = "是";
                    // One matched link without alt= anywhere in it turns the whole result into "否"
                    // with Warn; the loop stops at the first such link.
                    foreach (Match m_col in Col)
                    {
                        if (!m_col.Value.ToLower().Contains("alt="))
                        {
                            r.DetectResult = SiteDetectResultEnum.Warn;
                            r.DetectResultInfo = "否";
                            break;
                        }
                    }
                }
                else
                {
                    // A home page with no matching image link gives Warn, not Success.
                    r.DetectResult = SiteDetectResultEnum.Warn;
                    r.DetectResultInfo = "未检测到图片";
                }
            }
            catch
            {
                r.DetectResult = SiteDetectResultEnum.Failed;
                r.DetectResultInfo = "检测异常，请重试";
            }
            return r;
        }

        /// <summary>
        /// 网页相应时间
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult ResponseTime(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "网页响应时间",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                // Time runs from before the request is created until the response headers arrive,
                // following any redirects; the body is never read. For example, 2.346 seconds is
                // shown as "2.35秒" and stays Success, since only 15 seconds or more gives Warn. An
                // error status throws and gives Failed.
                DateTime start = DateTime.Now;
                string Domain = Param as string;
                HttpWebRequest request = WebRequest.Create("http://" + Domain) as HttpWebRequest;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                DateTime end = DateTime.Now;
                double chajuStamp = end.Subtract(start).TotalSeconds;
                r.DetectResultInfo = chajuStamp.ToString("0.00") + "秒";
                if (chajuStamp < 15)
                {
                    r.DetectResult = SiteDetectResultEnum.Success;
                }
                else
                {
                    r.DetectResult = SiteDetectResultEnum.Warn;
                }
                response.Close();
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// 是否开启压缩
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult GZipEnabled(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "是否开启压缩",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                HttpWebRequest request = WebRequest.Create("http://" + Domain) as
                    HttpWebRequest;
                // Only a Content-Encoding that names gzip passes, so any other encoding or none
                // gives Warn. AutomaticDecompression is left at its default of none, so the header
                // reaches this code as the server sent it.
                request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                if (response.Headers["Content-Encoding"] != null && response.Headers["Content-Encoding"].ToLower().Contains("gzip"))
                {
                    r.DetectResultInfo = "是";
                    r.DetectResult = SiteDetectResultEnum.Success;
                }
                else
                {
                    r.DetectResultInfo = "否";
                    r.DetectResult = SiteDetectResultEnum.Warn;
                }
                response.Close();
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// 页面是否设置缓存
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult BufferEnabled(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "是否设置缓存",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                HttpWebRequest request = WebRequest.Create("http://" + Domain) as
                    HttpWebRequest;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                string CacheControl = response.Headers["Cache-Control"];
                // Either a Cache-Control value containing max-age or the mere presence of an
                // Expires header counts, whatever their values. So "max-age=0" passes, while
                // "no-cache" alone with no Expires gives Warn.
                if ((CacheControl != null && CacheControl.ToLower().Contains("max-age")) || response.Headers["Expires"] != null)
                {
                    r.DetectResultInfo = "是";
                    r.DetectResult = SiteDetectResultEnum.Success;
                }
                else
                {
                    r.DetectResultInfo = "否";
                    r.DetectResult = SiteDetectResultEnum.Warn;
                }
                response.Close();
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// 请求数
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult RequestCount(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "页面请求次数",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                HttpWebRequest request = WebRequest.Create("http://" + Domain) as
                    HttpWebRequest;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                System.IO.Stream s = response.GetResponseStream();
                System.IO.StreamReader m_sr = new System.IO.StreamReader(s);
                string m_html = m_sr.ReadToEnd();
                //页面本身，加上每个src属性和每个带href的link标签各一次请求
                int Count = 1 + new Regex("\\ssrc\\s*=\\s*[\"']", RegexOptions.IgnoreCase).Matches(m_html).Count
                    + new Regex("<link\\s[^>]*href\\s*=", RegexOptions.IgnoreCase).Matches(m_html).Count;
                // The verdict stays Success whatever the count. For example, a page with <img
                // src="a.png"> and <link rel="stylesheet" href="b.css"> counts 1 + 1 + 1 = 3. An
                // unquoted src=a.png is not counted, because the pattern needs a quote after the
                // =.
                r.DetectResultInfo = Count.ToString();
                m_sr.Close();
                s.Close();
                response.Close();
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// 域名是否到期
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult ExpiredDate(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "域名是否到期",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                ClientInfo m_ret = new ClientInfo();
                // The site record comes from CMSServerService, and only a ReturnVal of 1 is
                // treated as success; m_ret holds the registration data afterwards.
                ServerResult m_val = CMSServerService.GetSiteInfo(Domain, out m_ret);
                if (m_val.ReturnVal == 1)
                {
                    // Expiry is RegisterDate plus PurchaseYear years. Warn applies when that
                    // moment is no more than one month ahead, so a domain already past expiry is
                    // also flagged. For example, a 2-year purchase warns from about 23 months
                    // after registration.
                    r.DetectResultInfo = "域名到期时间：" + m_ret.RegisterDate.AddYears(m_ret.PurchaseYear).ToString("yyyy-MM-dd");
                    if (m_ret.RegisterDate.AddYears(m_ret.PurchaseYear) <= DateTime.Now.AddMonths(1))
                    {
                        r.DetectResultInfo += "，即将到期！";
                        r.DetectResult = SiteDetectResultEnum.Warn;
                    }
                }
                else
                {
                    r.DetectResultInfo = "发生错误！";
                    r.DetectResult = SiteDetectResultEnum.Failed;
                }
            }
            catch
            {
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }

        /// <summary>
        /// 移动端适配度
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static SiteDetectResult MobileSiteSupport(object Param)
        {
            SiteDetectResult r = new SiteDetectResult()
            {
                DetectName = "移动友好度",
                DetectResultInfo = "",
                DetectResult = SiteDetectResultEnum.Success
            };
            try
            {
                string Domain = Param as string;
                // Only domains starting with www pass this gate, compared case-insensitively and
                // with no dot required; others are Failed without any request. The page test needs
                // only a meta tag whose name is viewport, quoted or not, and ignores its content.
                if (Domain.ToLower().StartsWith("www"))
                {
                    //适配移动端的网页设置viewport
                    if (!ContentFound("http://" + Domain, "<meta[^>]*name\\s*=\\s*[\"']?viewport"))
                    {
                        r.DetectResultInfo = "该网页不适合在移动端展现";
                        r.DetectResult = SiteDetectResultEnum.Warn;
                    }
                    else
                    {
                        r.DetectResultInfo = "太棒了，该网页适合移动设备";
                        r.DetectResult = SiteDetectResultEnum.Success;
                    }
                    
                }
                else
                {
                    r.DetectResultInfo = "发生错误";
                    r.DetectResult = SiteDetectResultEnum.Failed;
                }
            }
            catch
            {
                // A failed page fetch inside ContentFound ends up here as Failed.
                r.DetectResultInfo = "发生异常";
                r.DetectResult = SiteDetectResultEnum.Failed;
            }
            return r;
        }
        #endregion
      }
}
