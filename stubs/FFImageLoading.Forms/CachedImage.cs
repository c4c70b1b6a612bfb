// Stand-in for FFImageLoading's CachedImage (the package is not served here): an Image that
// carries the few caching settings the app's XAML sets. No caching or downsampling is done.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }

        public int CacheDuration { get; set; }

        public int RetryCount { get; set; }
    }
}
