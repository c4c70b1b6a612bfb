/*
 * Holds one banner record as plain settable properties; BannerImage is a string, unlike
 * SplashModel whose picture is an ImageSource, and SortID defaults to zero.
 */
using System;

namespace DALVANIX.Models
{
    /// <summary>
    /// 横幅
    /// </summary>
    public class Sys_Banner
    {
        public string BannerID { get; set; }
        public string BannerWay { get; set; }
        public string BannerType { get; set; }
        public string BannerImage { get; set; }
        public string Introduce { get; set; }
        public string HyperLink { get; set; }
        public int SortID { get; set; }
        public string Remark { get; set; }
        public DateTime? CreateDate { get; set; }
    }
}
