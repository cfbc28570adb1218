/*
 * Drives a four-box one-time-code entry page. Focus starts in the first box when the page appears,
 * and each box passes focus to the next once it holds exactly one character. The fourth box
 * instead gives up focus and calls Submit on the page's OTPViewModel binding context. Every
 * handler sends any exception to ExceptionHandler.HandleException instead of letting it escape.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalteTo.Mobile.Core.Exceptions;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPView
    {
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Focusing on appear lets typing begin without a tap, after the base class has
                // done its appearing work.
                txtOTP1.Focus();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        public OTPView()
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

        private void txtOTP1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only a length of exactly 1 moves focus on, so clearing the box or pasting
                // several characters leaves focus where it is.
                if (e.NewTextValue != null && e.NewTextValue.Length == 1)
                    txtOTP2.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void txtOTP2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue != null && e.NewTextValue.Length == 1)
                    txtOTP3.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void txtOTP3_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue != null && e.NewTextValue.Length == 1)
                    txtOTP4.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void txtOTP4_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue != null && e.NewTextValue.Length == 1)
                {
                    // The as-cast yields null when BindingContext is another type, and the
                    // resulting exception is handled by the catch below.
                    txtOTP4.Unfocus();
                    (BindingContext as ViewModels.OTPViewModel).Submit();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
