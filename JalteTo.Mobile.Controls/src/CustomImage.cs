using FFImageLoading.Forms;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// The library's image: a cached image, so views bind it through CachedImage.SourceProperty
    /// and AspectProperty.
    /// </summary>
    public class CustomImage : CachedImage
    {
    }
}
