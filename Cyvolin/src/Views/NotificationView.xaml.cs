/*
 * Defines a notification page that loads its compiled XAML on construction and passes any load
 * failure to a shared exception handler instead of throwing.
 */
using Cyvolin.ViewModels;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationView : ContentPageBase
    {
        public NotificationView()
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Exception exc)
            {
                // Because the exception is caught here, the constructor still completes, so the
                // page can be shown with some controls never created.
                ExceptionHandler.HandleException(exc);
            }
        }
    }
}
