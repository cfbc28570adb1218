// Stands in for FFImageLoading.Forms' CachedImage (package Xamarin.FFImageLoading.Forms, not served).
// The callers only set Source and Aspect (CachedImage.SourceProperty / AspectProperty), which a
// plain Xamarin.Forms Image already loads and shows; the download cache is left to the platform.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
