using System;

namespace SkinLib.Windows.Controls
{
    /// <summary>
    /// 菜单链接：显示名称和页面地址
    /// </summary>
    public class Link
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 页面地址
        /// </summary>
        public Uri Source { get; set; }
    }
}
