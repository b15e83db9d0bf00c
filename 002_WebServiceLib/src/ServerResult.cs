namespace WebServiceLib
{
    /// <summary>
    /// 服务端请求结果
    /// </summary>
    public class ServerResult
    {
        /// <summary>
        /// 返回值：1成功，0失败，-1访问异常
        /// </summary>
        public int ReturnVal { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string ReturnStr { get; set; }

        /// <summary>
        /// 返回数据（DataSet，或GetKeywordsAndProductTitle的关键字List&lt;string&gt;）
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 设置返回值和返回信息
        /// </summary>
        /// <param name="ReturnVal"></param>
        /// <param name="ReturnStr"></param>
        public void SetServerResult(int ReturnVal, string ReturnStr)
        {
            this.ReturnVal = ReturnVal;
            this.ReturnStr = ReturnStr;
        }
    }
}
