/*
 * Holds, as public fields, the settings of one keyword lookup on a search engine (URL format,
 * start page, pattern, result tag and class, drawing offsets) together with fields for its
 * outcome, such as the success flag, snapshot image, image paths, page, order and found rectangle.
 * The class has no behaviour of its own, and callers read and write the fields directly.
 */
using System;
using System.Drawing;

namespace Common
{
    public class KeywordOrderInfo
    {
        public string EngineName;
        public string UrlFormat;
        public int StartPageNo;
        public string RegEx;
        public string Keyword;
        public string KeywordType;
        public string Domain;
        public string CompanyName;
        public Boolean Success;
        public Image SnapImage;
        public string ImageRelativePath;
        public string ImageAbsolutePath;
        public string CurPageUrl;
        /// <summary>
        /// The found page and order number are stored as strings rather than numbers.
        /// </summary>
        public string FindPageNo;
        public string FindOrderNo;
        public string OrderInfo;
        public string ResultTagName;
        public string ResultClassName;
        public Boolean DrawRect;
        public Rectangle FindRect;
        public string ImageType;
        public int ImageQuality;
        public int OffsetLeft;
        public int OffsetTop;

        /// <summary>
        /// Leaves every field at its default: strings and SnapImage null, numbers 0, flags false
        /// and FindRect an empty Rectangle.
        /// </summary>
        public KeywordOrderInfo()
        {

        }

        /// <summary>
        /// Sets only the six lookup settings; OffsetLeft and OffsetTop stay 0, and every outcome
        /// field keeps its default.
        /// </summary>
        public KeywordOrderInfo(string engineName, string urlFormat, string resultTag, string resultClassName, int startPageNo, Boolean drawRect)
        {
            this.EngineName = engineName;
            this.UrlFormat = urlFormat;
            this.StartPageNo = startPageNo;
            this.ResultClassName = resultClassName;
            this.ResultTagName = resultTag;
            this.DrawRect = drawRect;
        }

        /// <summary>
        /// Same as the six-argument constructor, but also sets the two offsets.
        /// </summary>
        public KeywordOrderInfo(string engineName, string urlFormat, string resultTag, string resultClassName, int startPageNo, Boolean drawRect, int offsetLeft, int offsetTop)
        {
            this.EngineName = engineName;
            this.UrlFormat = urlFormat;
            this.StartPageNo = startPageNo;
            this.ResultClassName = resultClassName;
            this.ResultTagName = resultTag;
            this.DrawRect = drawRect;
            this.OffsetLeft = offsetLeft;
            this.OffsetTop = offsetTop;
        }
    }
}
