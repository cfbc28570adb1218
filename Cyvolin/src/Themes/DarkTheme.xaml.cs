/*
 * Loads the compiled XAML markup for the dark theme when constructed.
 */
using Xamarin.Forms.Xaml;

namespace Cyvolin.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
