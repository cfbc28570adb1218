/*
 * Loads the compiled XAML markup for the light theme when constructed.
 */
using Xamarin.Forms.Xaml;

namespace Cyvolin.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
