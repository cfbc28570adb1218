// Stands in for SignaturePad.Forms' image settings (package Xamarin.Controls.SignaturePad.Forms, not served):
// the format, colours and size of the picture GetImageStreamAsync draws from the strokes.
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png
    }

    public struct SizeOrScale
    {
        public float Factor { get; private set; }

        public static SizeOrScale Scale(float factor)
        {
            return new SizeOrScale { Factor = factor };
        }
    }

    public class ImageConstructionSettings
    {
        public Color? StrokeColor { get; set; }

        public Color? BackgroundColor { get; set; }

        public SizeOrScale? DesiredSizeOrScale { get; set; }
    }
}
