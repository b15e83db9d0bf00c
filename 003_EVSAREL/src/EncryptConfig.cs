/*
 * Save and Read are exact inverses, so Read needs the same type that Save serialized, and neither
 * method throws. Save records a failure message in the static ErrorStr, which every call
 * overwrites. Read reports nothing beyond returning null.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WebServiceLib;

namespace EVSAREL
{
    /// <summary>
    /// 加密的配置文件：配置序列化为XML后以StringEncrypt加密写入
    /// </summary>
    public static class EncryptConfig
    {
        /// <summary>
        /// 最近一次保存失败的原因
        /// </summary>
        public static string ErrorStr = string.Empty;

        /// <summary>
        /// 加密保存配置
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool Save(string FileName, object config)
        {
            try
            {
                // Uses the runtime type, so a derived object round-trips only if Read is given
                // that derived type. A null config fails here and comes back as false.
                XmlSerializer serializer = new XmlSerializer(config.GetType());
                using (StringWriter writer = new StringWriter())
                {
                    serializer.Serialize(writer, config);
                    File.WriteAllText(FileName, StringEncrypt.EncryptString(writer.ToString()));
                }
                // Cleared on success, so ErrorStr describes only the latest Save.
                ErrorStr = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                ErrorStr = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 读取并解密配置，文件不存在或无法读取时返回null
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Read(string FileName, Type type)
        {
            try
            {
                if (!File.Exists(FileName))
                    return null;
                XmlSerializer serializer = new XmlSerializer(type);
                using (StringReader reader = new StringReader(StringEncrypt.DecryptString(File.ReadAllText(FileName))))
                {
                    return serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                // Decryption, XML and I/O errors all end here, so callers cannot tell a corrupt
                // file from a missing one.
                return null;
            }
        }
    }
}
