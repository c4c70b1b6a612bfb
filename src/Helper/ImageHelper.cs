/*
 * Builds a thumbnail URL by prefixing the image file name with small_. Empty input or any
 * exception falls back to a default image under App.FileUrl.
 */
using System;
using Xamarin.Forms;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 图片处理辅助类
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 根据大图获取小图
        /// </summary>
        /// <param name="bigurl"></param>
        /// <returns></returns>
        public static string GetSmallImage(string bigurl)
        {
            try
            {
                if (string.IsNullOrEmpty(bigurl))
                {
                    return App.FileUrl + "/content/home/images/default.jpg";
                }
                // Relative paths are joined to App.FileUrl first, so "/upload/a.jpg" becomes
                // App.FileUrl + "/upload/a.jpg".
                if (!bigurl.Contains("http://") && !bigurl.Contains("https://"))
                {
                    bigurl = App.FileUrl + bigurl;
                }
                if (bigurl.Contains("small_"))
                {
                    return bigurl;
                }
                // The text after the last slash is the file name. Replace swaps every occurrence
                // of it, so ".../a.jpg" gives ".../small_a.jpg".
                string[] array = bigurl.Split('/');
                string text = array[array.Length - 1];
                return bigurl.Replace(text, "small_" + text);
            }
            catch
            {
                return App.FileUrl + "/content/home/images/default.jpg";
            }
        }
    }
}
