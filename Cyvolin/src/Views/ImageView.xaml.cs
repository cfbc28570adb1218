/*
 * Compiled XAML page that, when leaving the screen, re-initializes its view model with an empty
 * argument and sends any failure to the exception handler.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageView : ContentPageBase
    {
        public ImageView()
        {
            InitializeComponent();
        }

        protected override async void OnDisappearing()
        {
            // Async void has no awaiting caller, so errors must be caught here.
            try
            {
                base.OnDisappearing();

                await ViewModelBase.InitializeAsync("");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
