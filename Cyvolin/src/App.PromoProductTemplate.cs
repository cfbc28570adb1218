/*
 * Builds the item template for promoted products: a rounded card with the image area on top and
 * the product name below. Tapping a card sends that item to a command on the view model of the
 * page that hosts it.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        private DataTemplate CreatePromoProductTemplate()
        {
            // The factory runs once for each item, so each card gets its own controls and its own
            // resource lookups.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    BackgroundColor = (Color)Resources["Primary"],
                    Padding = new Thickness(0),
                    CornerRadius = 5f
                };

                var tap = new TapGestureRecognizer();
                // Searches up the visual tree for the nearest ContentPageBase and takes
                // CommandPromoTapped from its BindingContext, so the command lives on the page's
                // view model rather than on the item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandPromoTapped",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // "." passes the whole bound item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var layout = new Grid();
                // Fixed heights of 125 for the image and 75 for the name give each card a height
                // of 200.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(125) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });

                var imageContainer = new Grid { BackgroundColor = Color.White };
                // Visibility is derived from Product_MediaURL through the converter resource.
                imageContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Product_MediaURL", converter: (IValueConverter)Resources["StringNullOrEmptyBoolConverter"]));

                var image = new CustomImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Product_MediaURL"));
                imageContainer.Children.Add(image);
                // No row is set, so the image area stays in row 0.
                layout.Children.Add(imageContainer);

                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(5, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 4,
                    TextColor = (Color)Resources["White"]
                };
                Grid.SetRow(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Product_Name"));
                // A dynamic resource keeps the font size in step with later changes to
                // "LittleSize".
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
                layout.Children.Add(nameLabel);

                frame.Content = layout;
                return frame;
            });
        }
    }
}
