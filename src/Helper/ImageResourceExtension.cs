using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 嵌入资源图片：{helper:ImageResource DALVANIX.Images.Icons.xxx.png}
    /// </summary>
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }
    }
}
