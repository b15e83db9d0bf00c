using System;
using System.IO;
using Common;

namespace EVSAREL
{
    /// <summary>
    /// 客户端配置（加密保存在用户的应用程序数据目录中）
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 域名
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 记住序列号
        /// </summary>
        public bool RemeberSerialNumber { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        public bool AutoLogin { get; set; }

        /// <summary>
        /// 消息中心账户
        /// </summary>
        public string AdminName { get; set; }

        /// <summary>
        /// 消息中心密码
        /// </summary>
        public string AdminPass { get; set; }

        /// <summary>
        /// CNZZ编号
        /// </summary>
        public string CNZZCode { get; set; }

        /// <summary>
        /// CNZZ密码
        /// </summary>
        public string CNZZPassword { get; set; }

        /// <summary>
        /// 配置文件路径：应用程序数据目录下的 产品名称+配置文件后缀名
        /// </summary>
        public static string ConfigFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ProductConfig.ProductInfo.ProductName + ProductConfig.ProductInfo.ConfigFileExt);
            }
        }

        /// <summary>
        /// 读取配置，没有可读的配置文件时返回null
        /// </summary>
        /// <returns></returns>
        public static Config ReadConfig()
        {
            return EncryptConfig.Read(ConfigFile, typeof(Config)) as Config;
        }

        /// <summary>
        /// 保存配置，失败时返回false，原因见EncryptConfig.ErrorStr
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool SaveConfig(Config config)
        {
            return EncryptConfig.Save(ConfigFile, config);
        }
    }
}
