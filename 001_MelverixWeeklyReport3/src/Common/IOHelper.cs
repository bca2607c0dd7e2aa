/*
 * Computes MD5 digests of a UTF-8 string or of a stream, returned as 32 uppercase hexadecimal
 * characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// IO帮助类
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// 字符串（UTF-8）的MD5值，大写十六进制
        /// </summary>
        public static string GetMD5HashFromString(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// 流的MD5值，大写十六进制
        /// </summary>
        public static string GetMD5HashFromStream(Stream stream)
        {
            // Reads the stream from its current position to the end and leaves it positioned
            // there.
            return Convert.ToHexString(MD5.HashData(stream));
        }
    }
}
