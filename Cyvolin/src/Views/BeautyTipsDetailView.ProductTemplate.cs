/*
 * Builds in code the view for one product tile: a rounded frame holding a circular image and a
 * bold name label, bound to the item's Product_MediaURL and Product_Name. Colors come from the
 * Resources of the elements in parentValues, falling back to the application's resources. The tap
 * command is found through the name scopes of those same elements. parentValues must be set before
 * LoadDataTemplate runs, since both lookups iterate it.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyvolin.Views
{
    public partial class BeautyTipsDetailView : ContentPageBase
    {
        private sealed partial class ProductTileTemplateLoader
        {
            /// <summary>
            /// Objects searched in array order by FindResource and FindReference; the first match
            /// wins.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var productFrame = new Frame();
                // Each tile gets its own new name scope rather than sharing one.
                NameScope.SetNameScope(productFrame, new NameScope());
                productFrame.BackgroundColor = (Color) FindResource("Primary");
                // Puts the tile in the second column of the Grid that hosts it.
                Grid.SetColumn(productFrame, 1);
                productFrame.CornerRadius = 25;
                productFrame.Padding = 10;

                var tapGesture = new TapGestureRecognizer();
                // The command comes from the page's binding context, not the item's. The source is
                // resolved once, when the tile is built, and is null if no element named
                // beautyTipsDetailView is found.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
                {
                    Source = FindReference("beautyTipsDetailView"),
                    Path = "BindingContext.CommandBeautyTipProductTapped"
                });
                // Path "." passes the tile's own binding context, the product item, as the command
                // parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                productFrame.GestureRecognizers.Add(tapGesture);

                // Column 0 sizes to the 40-wide image frame, and column 1 takes the remaining
                // width for the name.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Auto},
                        new ColumnDefinition {Width = GridLength.Star}
                    }
                };

                // A CornerRadius of 20 on a 40 by 40 frame is half the side, so the frame is a
                // circle.
                var imageFrame = new Frame
                {
                    BackgroundColor = (Color) FindResource("Primary"),
                    Padding = 0,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    CornerRadius = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HasShadow = false
                };

                var productImage = new CustomImage();
                productImage.SetBinding(CachedImage.SourceProperty, new Binding("Product_MediaURL"));
                // AspectFill fills the circle and crops any overflow.
                productImage.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
                imageFrame.Content = productImage;
                grid.Children.Add(imageFrame);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Product_Name"));
                nameLabel.TextColor = (Color) FindResource("White");
                grid.Children.Add(nameLabel);

                productFrame.Content = grid;
                return productFrame;
            }

            private object FindResource(string key)
            {
                foreach (var value in parentValues)
                {
                    // Elements whose Resources is null or lacks the key are skipped.
                    if (value is VisualElement element && element.Resources != null &&
                        element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }

                // The indexer throws KeyNotFoundException if the application resources also lack
                // the key.
                return Application.Current.Resources[key];
            }

            private object FindReference(string name)
            {
                foreach (var value in parentValues)
                {
                    if (!(value is BindableObject bindable))
                        continue;
                    // An element with no name scope yields null through ?., and the search moves
                    // on.
                    var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                    if (found != null)
                        return found;
                }

                return null;
            }
        }
    }
}
