using Cyvolin.ViewModels;
using JalteTo.Mobile.Core.Base;

namespace Cyvolin.Views
{
    /// <summary>
    /// Built only while Views/LoginView.xaml does not exist yet (see Cyvolin.csproj): the page the
    /// view models open after logout, wired to LoginViewModel, without its layout.
    /// </summary>
    public class LoginView : ContentPageBase
    {
        public LoginView()
        {
            ViewModelLocator.SetAutoWireViewModel(this, true);
        }
    }
}
