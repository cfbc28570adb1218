/*
 * Builds the template for each category row: a padded grid whose label shows the item's
 * Description at the LargeSize resource font size, with a tap recognizer that routes taps to
 * OnCategorySelected.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Behaviors;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class RecipesView : JalteTo.Mobile.Core.Base.ContentPageBase
    {
        DataTemplate CategoryTemplate
        {
            get
            {
                // Each read of this property creates a new DataTemplate, and the factory runs once
                // per created row, so every row gets its own recognizer, label and grid.
                return new DataTemplate(() =>
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += OnCategorySelected;

                    var label = new Label();
                    label.SetBinding(Label.TextProperty, "Description");
                    label.SetDynamicResource(Label.FontSizeProperty, "LargeSize");

                    var grid = new Grid
                    {
                        Padding = (Thickness)Application.Current.Resources["PaddingEntry"]
                    };
                    grid.GestureRecognizers.Add(tap);
                    grid.Children.Add(label);

                    return grid;
                });
            }
        }
    }
}
