/*
 * Sign-up page that sets up the allergen list's item template after loading its markup, and turns
 * off the view model's "no allergens" option whenever an allergen checkbox becomes checked.
 */
using Cyvolin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpView : JalteTo.Mobile.Core.Base.ContentPageBase
    {
        public SignUpView()
        {
            try
            {
                InitializeComponent();
                // Must run after InitializeComponent, which creates AllergensLayout; each item
                // view comes from LoadAllergenTemplate.
                BindableLayout.SetItemTemplate(AllergensLayout, new DataTemplate(LoadAllergenTemplate));
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        void Allergens_CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                var viewModel = BindingContext as SignUpViewModel;
                // Unchecking a box leaves the flag unchanged.
                if (e.Value && viewModel.IsAllergensNone)
                    viewModel.IsAllergensNone = false;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }
    }
}
