// Stand-in for the FFImageLoading.Forms plugin's CachedImage: an Image with the caching settings
// the pages set. Nothing is cached; the source is shown as Image shows it.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }
    }
}
