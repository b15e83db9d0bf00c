using System.Collections.Generic;

namespace EVSAREL.Util
{
    /// <summary>
    /// 列表数据的JSON：{"total":N,"rows":[{"cell":[...]}]}
    /// </summary>
    public class GridJson
    {
        /// <summary>
        /// 总数
        /// </summary>
        public int total;

        /// <summary>
        /// 行
        /// </summary>
        public List<Row> rows;
    }

    /// <summary>
    /// 一行数据
    /// </summary>
    public class Row
    {
        /// <summary>
        /// 单元格：Id、联系人、电话、时间、内容、是否已查看
        /// </summary>
        public string[] cell;
    }
}
