/*
 * Values run 0 to 9 in declaration order, so inserting or reordering members changes the
 * RequestType that existing calls send.
 */
namespace WebServiceLib
{
    /// <summary>
    /// 请求类型（以int作为RequestType发送）
    /// </summary>
    public enum RequestTypeEnum
    {
        CommonProcess,
        SerialNumber,
        RegisterClient,
        GetSiteInfo,
        SiteValid,
        PurchaseClient,
        GetKeywordsAndProductTitle,
        Translate,
        GetLinkUnionSite,
        SoftLinkReceive
    }
}
