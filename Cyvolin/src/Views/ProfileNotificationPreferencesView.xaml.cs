/*
 * Code-behind for a compiled XAML page whose constructor loads its layout and routes any failure
 * to a shared exception handler.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileNotificationPreferencesView : ContentPageBase
    {
        public ProfileNotificationPreferencesView()
        {
            try
            {
                InitializeComponent();
            }

            catch (System.Exception exc)
            {
                // The exception is not rethrown, so the page is still returned to the caller even
                // when its layout did not load fully.
                ExceptionHandler.HandleException(exc);
            }
        }
    }
}
