/*
 * Code-behind for a compiled XAML page whose constructor builds the layout and passes any failure
 * to a shared exception handler.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalteTo.Mobile.Core.Services;
using System;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SnapAndSendView : ContentPageBase
    {
        public SnapAndSendView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown here, so construction can finish with the page's
                // layout only partly loaded.
                ExceptionHandler.HandleException(ex);
            }

        }


    }
}
