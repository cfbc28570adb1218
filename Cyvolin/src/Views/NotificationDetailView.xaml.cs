/*
 * Page code-behind whose constructor builds its XAML layout and passes any exception raised while
 * doing so to ExceptionHandler.HandleException.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailView : ContentPageBase
    {
        public NotificationDetailView()
        { 
            try
            {
                // The XamlCompilation attribute above makes this load markup compiled at build
                // time rather than parsing the XAML at runtime.
                InitializeComponent();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
        }
    }
}
