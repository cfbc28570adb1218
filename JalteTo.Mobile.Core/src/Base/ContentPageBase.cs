using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Base
{
    /// <summary>
    /// Page whose BindingContext is a ViewModelBase. Appearing, disappearing and the hardware back
    /// button are passed on to the view model.
    /// </summary>
    public class ContentPageBase : ContentPage
    {
        public ViewModelBase ViewModelBase => BindingContext as ViewModelBase;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModelBase?.OnViewAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModelBase?.OnViewDisappearing();
        }

        /// <summary>
        /// The view model decides what back does, so the button is always consumed here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (ViewModelBase == null)
                return base.OnBackButtonPressed();

            ViewModelBase.HardwareBackButtonPressedAsync();
            return true;
        }
    }
}
