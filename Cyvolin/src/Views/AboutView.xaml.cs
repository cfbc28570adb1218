/*
 * A XAML-compiled page on ContentPageBase that only loads its markup.
 */
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPageBase
    {
        public AboutView()
        {
            // Builds the elements declared in the page's XAML before anything uses them.
            InitializeComponent();
        }
    }
}
