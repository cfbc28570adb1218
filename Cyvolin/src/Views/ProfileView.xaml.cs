using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView :
        ContentPageBase
    {
        /// <summary>
        /// Code-behind for the profile page; its layout is compiled at build time via
        /// XamlCompilation.
        /// </summary>
        public ProfileView()
        {
            // Builds the compiled layout; named elements stay null until this runs.
            InitializeComponent();
            // Apple sign-in is offered on iOS only; a table's cell cannot be hidden, so it is taken out.
            if (Device.RuntimePlatform != Device.iOS) socialSection.Remove(appleCell);
        }
    }
}
