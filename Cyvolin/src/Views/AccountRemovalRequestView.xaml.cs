/*
 * Code-behind for a compiled XAML page whose constructor builds the page layout and passes any
 * exception from that build to ExceptionHandler.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRemovalRequestView : ContentPageBase
    {
        public AccountRemovalRequestView()
        {
            try
            {
                // Loads the page's compiled XAML, so the view's controls exist only after this
                // call succeeds.
                InitializeComponent();
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
