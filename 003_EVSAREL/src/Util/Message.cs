/*
 * All six properties are strings, in the same order as a GridJson row's cells, so IsCheck holds
 * text, not a bool.
 */
namespace EVSAREL.Util
{
    /// <summary>
    /// 询盘消息
    /// </summary>
    public class Message
    {
        public string Id { get; set; }
        public string Contactor { get; set; }
        public string PhoneNumber { get; set; }
        public string MessageTime { get; set; }
        public string MessageContent { get; set; }
        public string IsCheck { get; set; }
    }
}
