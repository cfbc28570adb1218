/*
 * Builds, in code, one horizontal allergen row: a checkbox two-way bound to the item's IsActive
 * flag and a label showing its Description, with a tap anywhere on the row bound to
 * CommandItemTapped.
 */
using JalteTo.Mobile.Core.Base;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class SignUpView : ContentPageBase
    {

        #region Methods

        /// <summary>
        /// Builds one allergen row for the allergen item template.
        /// </summary>
        /// <returns>The row layout.</returns>

        StackLayout LoadAllergenTemplate() {


            StackLayout slTemplate = new StackLayout() { Orientation = StackOrientation.Horizontal };
            slTemplate.Margin = new Thickness(0, 0, 0, 20);
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            // No source is given, so the path resolves against the binding context the row passes
            // to its gesture recognizers, which is the bound item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "CommandItemTapped");
            slTemplate.GestureRecognizers.Add(tapGesture);
            CheckBox checkbox = new CheckBox();
            checkbox.VerticalOptions = LayoutOptions.Center;
            checkbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsActive", BindingMode.TwoWay));
            // The handler also runs when the binding itself sets IsChecked from IsActive, not just
            // on user taps.
            checkbox.CheckedChanged += Allergens_CheckBox_CheckedChanged;
            slTemplate.Children.Add(checkbox);
            Label label = new Label();
            label.SetBinding(Label.TextProperty, "Description");
            label.VerticalOptions = LayoutOptions.Center;

            slTemplate.Children.Add(label);
      
            return slTemplate;
        }

        #endregion


    }
}
