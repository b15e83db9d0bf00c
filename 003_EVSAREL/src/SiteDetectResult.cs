namespace EVSAREL
{
    /// <summary>
    /// 检测结果状态
    /// </summary>
    public enum SiteDetectResultEnum
    {
        Success,
        Warn,
        Failed
    }

    /// <summary>
    /// 一项网站检测的结果
    /// </summary>
    public class SiteDetectResult
    {
        /// <summary>
        /// 检测项名称
        /// </summary>
        public string DetectName { get; set; }

        /// <summary>
        /// 检测结果信息
        /// </summary>
        public string DetectResultInfo { get; set; }

        /// <summary>
        /// 检测结果状态
        /// </summary>
        public SiteDetectResultEnum DetectResult { get; set; }
    }
}
