/*
 * Builds the category list's item template: a tappable grid with padding from resources and a
 * label bound to Description.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class BeautyTipsView : ContentPageBase
    {
        private DataTemplate CreateCategoryTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own grid and tap
            // recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                object padding;
                // Page resources take precedence over application resources; if neither has the
                // key, default padding stays.
                if (Resources.TryGetValue("PaddingEntry", out padding)
                    || (Application.Current != null && Application.Current.Resources.TryGetValue("PaddingEntry", out padding)))
                {
                    grid.Padding = (Thickness) padding;
                }

                var tapGesture = new TapGestureRecognizer();
                // Tapping anywhere in the grid raises OnCategorySelected.
                tapGesture.Tapped += OnCategorySelected;
                grid.GestureRecognizers.Add(tapGesture);

                var description = new Label();
                description.SetBinding(Label.TextProperty, "Description");
                // Font size follows later changes to LargeSize.
                description.SetDynamicResource(Label.FontSizeProperty, "LargeSize");
                grid.Children.Add(description);

                return grid;
            });
        }
    }
}
