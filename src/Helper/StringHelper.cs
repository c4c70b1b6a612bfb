/*
 * Shortens text for display, measuring its length in bytes of the platform default encoding rather
 * than in characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 字符串辅助类
    /// </summary>
    public class StringHelper
    {
        /// <summary>
        /// 截取指定长度字符串
        /// </summary>
        /// <param name="inputString">待截取的字符串</param>
        /// <param name="len">截取的长度</param>
        /// <returns></returns>
        public static string CutString(string inputString, int len)
        {
            try
            {
                // Null or empty input returns "". Otherwise the text is trimmed, and text within
                // len bytes comes back unchanged.
                if (string.IsNullOrEmpty(inputString))
                    return "";
                inputString = inputString.Trim();
                if (System.Text.Encoding.Default.GetBytes(inputString).Length > len)
                {
                    string tempString = "";
                    // Appends one character at a time until the text reaches len bytes. With a
                    // one-byte encoding, len 3 and "abcdef" give "abc...", but multi-byte
                    // characters can overshoot len.
                    for (int i = 0; i < inputString.Length; i++)
                    {
                        if (System.Text.Encoding.Default.GetBytes(tempString).Length >= len)
                            break;
                        tempString += inputString.Substring(i, 1);
                    }
                    return tempString + "...";
                }
                else
                    return inputString;
            }
            catch
            {
                // Any exception yields an empty string.
                return "";
            }
        }
    }
}
