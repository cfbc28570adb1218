/*
 * Page constructor loads its compiled XAML layout and hands any loading failure to
 * ExceptionHandler.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventView : ContentPageBase
    {
        public EventView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // No rethrow follows, so this catch keeps the failure from the caller.
                ExceptionHandler.HandleException(ex);
            }

        }
    }
}
