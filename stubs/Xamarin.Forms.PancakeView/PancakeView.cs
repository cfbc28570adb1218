// Stands in for Xamarin.Forms.PancakeView's PancakeView (package Xamarin.Forms.PancakeView, not served).
// The callers use it as a padded container with a tap gesture and one child (Padding, HeightRequest,
// VerticalOptions, GestureRecognizers, Content), all of which a ContentView already does; the
// rounded corners and shadows it draws are left to the platform.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
    }
}
