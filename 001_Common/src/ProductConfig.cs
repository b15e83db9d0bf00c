/*
 * Provides one shared set of product settings: server host, English and Chinese names, config file
 * extension and program icon. The static ProductInfo getter creates the instance on first use and
 * reuses it afterwards. On every read it assigns fixed values to all of these properties, so
 * changing the product means editing those assignments.
 */
using System.Drawing;

namespace Common
{
    /// <summary>
    /// 产品基本设置
    /// 更改产品，需修改此处
    /// </summary>
    public sealed class ProductConfig
    {
        /// <summary>
        /// The single shared instance; it is null until ProductInfo is first read and is reused
        /// after that.
        /// </summary>
        static ProductConfig Config;

        #region 属性
        /// <summary>
        /// 产品名称(英文)
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 服务器域名（服务器地址）
        /// </summary>
        public string ServerDomain { get; set; }

        /// <summary>
        /// 产品配置项文件后缀名
        /// </summary>
        public string ConfigFileExt { get; set; }

        /// <summary>
        /// 产品名称（中文）
        /// </summary>
        public string ProductNameCN { get; set; }

        /// <summary>
        /// web产品名称（中文）
        /// </summary>
        public string WebProductNameCN { get; set; }

        /// <summary>
        /// 产品图标
        /// </summary>
        public Icon ProgramIcon { get; set; }
        #endregion

        #region 信息
        /// <summary>
        /// 配置信息
        /// </summary>
        public static ProductConfig ProductInfo
        {
            get
            {
                if (Config == null)
                {
                    Config = new ProductConfig();
                }

                // These assignments run on every read, not only when the instance is created, so a
                // value set through a property setter lasts only until ProductInfo is read again.
                Config.ServerDomain = "cloud.server.example";
                Config.ProductName = "EVSAREL";
                Config.ConfigFileExt = ".evsarel";
                Config.ProductNameCN = "战云客户端";
                Config.WebProductNameCN = "战云系统";

                Config.ProgramIcon = global::Common.Properties.Resources.Default;

                return Config;
            }
        }
        #endregion
    }
}
