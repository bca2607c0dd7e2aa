using System;
using System.Security.Cryptography;
using System.Text;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 加解密帮助类
    /// </summary>
    public static class CryptographyHelper
    {
        /// <summary>
        /// RSA 解密：data 为 Base64 密文，key 为 XML 格式私钥，返回 UTF-8 明文
        /// </summary>
        public static string RsaDecrypt(string data, string key)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(key);
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(data), RSAEncryptionPadding.Pkcs1));
        }
    }
}
