/*
 * Values run 0 to 5 in declaration order; reordering changes the integers sent.
 */
namespace WebServiceLib
{
    /// <summary>
    /// 通用处理命令类型（以int写入请求表的ProcessCode列）
    /// </summary>
    public enum ProcessCodeType
    {
        List,
        Get,
        Finished,
        Delete,
        Audit,
        Save
    }
}
