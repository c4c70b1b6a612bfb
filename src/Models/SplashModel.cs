/*
 * Describes one interface picture with sort order, link, title and text; Source holds a
 * Xamarin.Forms ImageSource rather than a URL string.
 */
using Xamarin.Forms;

namespace DALVANIX.Models
{
    /// <summary>
    /// 界面图片
    /// </summary>
    public class SplashModel
    {
        public int SortID { get; set; }
        public ImageSource Source { get; set; } //图片资源
        public string HyperLink { get; set; }
        public string Title { get; set; }
        public string Introduce { get; set; }
    }
}
