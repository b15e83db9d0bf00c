/*
 * Encrypts and decrypts UTF-8 strings with DES using a fixed key and IV held as Base64 text,
 * passing ciphertext around as Base64, and also gives a string's MD5 digest as hex. Each encrypt
 * or decrypt call rebuilds the shared static algorithm object. btnKeyGen must run before btnIVGen,
 * because btnKeyGen creates the object that btnIVGen then writes the IV into.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace WebServiceLib
{
    public class StringEncrypt
    {
        #region 数据加密常量
        private static string txtIV = "CAcGBQQDAgE=";
        private static string txtKey = "AQIDBAUGBwg=";

        /// <summary>
        /// A new object is created by btnKeyGen on every encrypt or decrypt call; it stays null
        /// until the first such call.
        /// </summary>
        private static SymmetricAlgorithm mCSP;
        #endregion

        #region 方法
        private static void btnIVGen()
        {
            byte[] buffer;
            buffer = Convert.FromBase64String(txtIV);
            mCSP.IV =buffer;
        }
        private static void btnKeyGen()
        {
            mCSP = SetEnc();
            byte[] buffer;
            buffer = Convert.FromBase64String(txtKey);
            mCSP.Key = buffer;
        }
        /// <summary>
        /// 设置加密算法的各种参数
        /// </summary>
        private static SymmetricAlgorithm SetEnc()
        {
            return new DESCryptoServiceProvider();
        }

        /// <summary>
        /// 字符串解密
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static string DecryptString(string Value)
        {
            btnKeyGen();
            btnIVGen();
            ICryptoTransform decryptor = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
            // Value must be Base64 of ciphertext made with the same key and IV, as EncryptString
            // returns; other text makes FromBase64String throw FormatException.
            byte[] cipherText = Convert.FromBase64String(Value);
            MemoryStream msDecrypt = new MemoryStream();
            CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write);
            csDecrypt.Write(cipherText, 0, cipherText.Length);
            csDecrypt.FlushFinalBlock();
            // Close also closes msDecrypt, but MemoryStream.ToArray still returns the bytes of a
            // closed stream.
            csDecrypt.Close();
            return Encoding.UTF8.GetString(msDecrypt.ToArray());
        }

        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static string EncryptString(string Value)
        {
            btnKeyGen();
            btnIVGen();
            ICryptoTransform encryptor = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);
            // Example: "abc" is 3 UTF-8 bytes, padded to one 8-byte DES block, so the result is 8
            // bytes, or 12 Base64 characters.
            byte[] planText = Encoding.UTF8.GetBytes(Value);
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            csEncrypt.Write(planText, 0, planText.Length);
            csEncrypt.FlushFinalBlock();
            csEncrypt.Close();
            return Convert.ToBase64String(msEncrypt.ToArray());
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string str)
        {
            MD5 m_md5 = new MD5CryptoServiceProvider();
            // ComputeHash gives 16 bytes, which BitConverter.ToString writes as uppercase hex
            // pairs joined by dashes; removing the dashes leaves 32 characters.
            return BitConverter.ToString(m_md5.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", string.Empty);
        }

        #endregion
    }
}
