/*
 * Each read of Default opens the embedded manifest resource, builds a new Icon from it and then
 * disposes the stream, so every caller gets a separate Icon instance.
 */
using System.Drawing;

namespace Common.Properties
{
    /// <summary>
    /// 程序集资源
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 默认产品图标（空白占位图标，嵌入在本程序集中）
        /// </summary>
        internal static Icon Default
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("Common.Properties.Default.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
