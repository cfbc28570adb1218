/*
 * Builds the page from its compiled XAML and passes any failure during that build to the shared
 * exception handler, so construction itself never throws.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftItemView : ContentPageBase
    {
        public GiftItemView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown here, so the page still exists even if
                // InitializeComponent stopped part way.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
