/*
 * Code-behind for a page whose constructor builds the compiled XAML layout and passes any
 * exception from that step to a shared handler.
 */
using Cyvolin.ViewModels;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsView : ContentPageBase
    {
        public ContactUsView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The exception is handed to the handler here instead of being rethrown from this
                // constructor.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
