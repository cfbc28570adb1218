/*
 * Builds a XAML page by loading its compiled markup in the constructor, passing any load failure
 * to ExceptionHandler rather than letting it propagate from here.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPageBase
    {
        public LoginView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // If loading fails partway, the page may lack some controls.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
