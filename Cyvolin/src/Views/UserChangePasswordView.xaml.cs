/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserChangePasswordView : ContentPageBase
    {
        public UserChangePasswordView()
        {
            // Builds the controls declared in the paired XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
