/*
 * Builds the view for one templated item: a rounded, padded frame in the "Primary" color holding a
 * grid with a bold white label showing the item's Name. Each color is looked up by key, first in
 * the resources of the elements in parentValues and then in the application's resources.
 */
using JalteTo.Mobile.Core.Base;

using Xamarin.Forms;

namespace Cyvolin.Views
{
    public partial class ProductView : ContentPageBase
    {
        private sealed partial class OutletPromoTemplate
        {
            /// <summary>
            /// Elements whose resources are searched in array order for colors; a null array skips
            /// straight to the application resources.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var frame = new Frame();
                frame.BackgroundColor = FindColor("Primary");
                frame.CornerRadius = 25f;
                frame.Padding = new Thickness(10);
                frame.HeightRequest = 25;

                var grid = new Grid();

                var label = new Label();
                // The text comes from the Name property of whatever binding context each created
                // instance receives.
                label.SetBinding(Label.TextProperty, "Name");
                label.VerticalOptions = LayoutOptions.Center;
                label.FontAttributes = FontAttributes.Bold;
                label.TextColor = FindColor("White");

                grid.Children.Add(label);
                frame.Content = grid;
                return frame;
            }

            private Color FindColor(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // The first element that defines the key wins; a value that is not a Color
                        // fails the cast.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return (Color)value;
                    }
                }
                // Used when no listed element defines the key.
                return (Color)Application.Current.Resources[key];
            }
        }
    }
}
