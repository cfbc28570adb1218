/*
 * Page code-behind whose constructor builds the XAML layout, compiled ahead of time by the
 * XamlCompilation attribute, and catches any exception raised while doing so, passing it to
 * ExceptionHandler.HandleException.
 */
using System;

using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftItemDetailView : ContentPageBase
    {
        public GiftItemDetailView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
