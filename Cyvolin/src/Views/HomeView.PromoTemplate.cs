/*
 * Builds the visual tree for one promotional card in code: a rounded frame in the primary color
 * holds a two-column grid, with the product name on the left and a white image box on the right
 * that shows only when there is a media URL. Each call to LoadDataTemplate creates a new set of
 * controls that bind to the item they are given. Styles, colors and the converter come from
 * FindResource. Tapping the card runs a command on the nearest ContentPageBase ancestor and passes
 * it the tapped item.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Cyvolin.Views
{
    public partial class HomeView
    {
        private sealed partial class PromoCardTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                var primaryColor = (Color)FindResource("Primary");

                var tapGesture = new TapGestureRecognizer();
                // The tap command sits on the page's binding context, not on the item, so the
                // binding looks up the tree to the ContentPageBase ancestor and reads
                // BindingContext.CommandPromoTapped from it.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandPromoTapped",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // The "." path binds the command parameter to the card's own binding context, so
                // the command receives the whole item rather than a single property.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var titleLabel = new Label
                {
                    Style = (Style)FindResource("StyleSpecialDealTitle"),
                    TextColor = (Color)FindResource("White"),
                    Padding = new Thickness(5)
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Product_Name"));

                var productImage = new CustomImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                productImage.SetBinding(CachedImage.SourceProperty, new Binding("Product_MediaURL"));

                var imageGrid = new Grid
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 95,
                    WidthRequest = 100
                };
                // Column 1 is the Auto column, so its width comes from the image box's 100 width
                // request, and the title fills the Star column 0 beside it.
                Grid.SetColumn(imageGrid, 1);
                // Visibility comes from the same Product_MediaURL value, passed through the
                // converter resource, so the image column can collapse while the title stays.
                imageGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Product_MediaURL", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
                imageGrid.Children.Add(productImage);

                var contentGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                contentGrid.Children.Add(titleLabel);
                contentGrid.Children.Add(imageGrid);

                // The card's 95 height request matches the image box's 95, so the image fills the
                // card's full height.
                var card = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = primaryColor,
                    Padding = new Thickness(0),
                    CornerRadius = 10f,
                    BorderColor = primaryColor,
                    HeightRequest = 95,
                    Content = contentGrid
                };
                card.GestureRecognizers.Add(tapGesture);

                // The 8-unit horizontal padding keeps the centered card away from the edges of
                // whatever holds the layout.
                var layout = new StackLayout
                {
                    Padding = new Thickness(8, 0)
                };
                layout.Children.Add(card);
                return layout;
            }

            /// <summary>
            /// Looks in each parent's own resources in the order given and returns the first match,
            /// then falls back to application resources; returns null if no dictionary has the key,
            /// so the Color casts at the call sites would then throw.
            /// </summary>
            private object FindResource(string key)
            {
                // When parentValues is null, only application resources are searched.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }

        private sealed partial class PromoCardTemplateLoader
        {
            /// <summary>
            /// FindResource searches these in array order, and it skips any entry that is not a
            /// VisualElement.
            /// </summary>
            internal object[] parentValues;
            internal HomeView root;

            public PromoCardTemplateLoader() { }
        }
    }
}
