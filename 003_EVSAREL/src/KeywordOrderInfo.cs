/*
 * Carries one search engine's query settings together with the rank found for one keyword. LinkUrl
 * is a format string that takes the encoded keyword and a page number, HtmlPath is a regular
 * expression for result entries, StartPageNo is the engine's first page number and PageSize is the
 * number of results per page.
 */
using System.Text;

namespace EVSAREL
{
    public class KeywordOrderInfo
    {

        #region PUBLIC PROPERTIES
        public string Keyword { get; set; }
        public string EngineName { get; set; }
        public string FindInfo { get; set; }
        public string FindPageUrl { get; set; }

        #endregion

        #region FIELDS
        public string LinkUrl;
        public System.Text.Encoding Encode;
        public string HtmlPath;
        public int StartPageNo;
        public string FindPageNo;
        public string FindOrderNo;
        public int PageSize;
        #endregion

        #region CTOR

        public KeywordOrderInfo(string enginename, System.Text.Encoding encode, string linkurl, string htmlpath,int startpageno,int pagesize)
        {
            this.EngineName = enginename;
            this.Encode = encode;
            this.LinkUrl = linkurl;
            this.HtmlPath = htmlpath;
            this.StartPageNo = startpageno;

            this.Keyword = "";
            // Rank fields begin as "0"; a search replaces them with numbers, empty strings or a
            // failure marker.
            this.FindPageNo = "0";
            this.FindOrderNo = "0";
            this.FindPageUrl = "";
            this.FindInfo = "";
            this.PageSize = pagesize;
        }

        /// <summary>
        /// KeywordOrderThread stores copies made here, so later searches that overwrite the
        /// engine's shared template do not alter stored results.
        /// </summary>
        public KeywordOrderInfo(KeywordOrderInfo A)
        {
            this.Encode = A.Encode;
            this.EngineName = A.EngineName;
            this.FindInfo = A.FindInfo;
            this.FindOrderNo = A.FindOrderNo;
            this.FindPageNo = A.FindPageNo;
            this.FindPageUrl = A.FindPageUrl;
            this.HtmlPath = A.HtmlPath;
            this.Keyword = A.Keyword;
            this.LinkUrl = A.LinkUrl;
            this.StartPageNo = A.StartPageNo;
        }

        public KeywordOrderInfo()
        {
            this.Keyword = "关键词";
            this.Encode = Encoding.UTF8;
            this.EngineName = "百度";
            this.FindInfo = "第一页 第一条";
        }

        #endregion
    }
}
