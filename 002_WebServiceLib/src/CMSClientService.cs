namespace WebServiceLib
{
    /// <summary>
    /// 客户端检测数据服务（向云服务取得检测、维护和关键字数据）
    /// </summary>
    public static class CMSClientService
    {
        /// <summary>
        /// 检测站点：ArticleProduct（文章、产品数量和最近时间）和KeywordDensity（关键词密度）
        /// </summary>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public static ServerResult DetectSite(string DomainName)
        {
            return CMSServerService.CommonGet(DomainName, "DetectSite");
        }

        /// <summary>
        /// 取得云数据
        /// </summary>
        /// <param name="DomainName"></param>
        /// <param name="EntityName"></param>
        /// <returns></returns>
        public static ServerResult CommonGet(string DomainName, string EntityName)
        {
            return CMSServerService.CommonGet(DomainName, EntityName);
        }

        /// <summary>
        /// 取得关键字：Keywords、Area和Products
        /// </summary>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        public static ServerResult GetKeywords(string DomainName)
        {
            return CMSServerService.CommonGet(DomainName, "Keywords");
        }
    }
}
