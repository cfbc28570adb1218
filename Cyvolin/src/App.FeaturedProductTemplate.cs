/*
 * Builds the data template for featured product cards. Each item the list creates gets a rounded
 * Primary-colored frame holding a two-column grid: the text on the left is bound to ProductName
 * and Description, and the image on the right is bound to ImageURL. A tap on the frame runs a
 * command found on the enclosing ContentPageBase's binding context and passes the item itself.
 * Colors and styles are read from the application resources each time an item is created, so those
 * keys must exist by then.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        public override DataTemplate AppFeaturedTemplate()
        {
            // The factory runs once for every item the list creates, not once here, so each card
            // gets its own controls and bindings against that item's binding context.
            return new DataTemplate(() =>
            {
                Frame FrameContainer = new Frame
                {
                    BackgroundColor = (Color)Application.Current.Resources["Primary"],
                    BorderColor = (Color)Application.Current.Resources["Primary"],
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    HeightRequest = 100
                };

                TapGestureRecognizer featuredTapGesture = new TapGestureRecognizer();
                // The item does not supply the command. The binding walks up the visual tree to
                // the first ContentPageBase and reads CommandFeaturedProductTapped from that
                // page's BindingContext, so the page's view model must expose it or the tap has no
                // command.
                featuredTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandFeaturedProductTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // "." binds the whole item, so the command handler receives the product object
                // rather than one of its fields.
                featuredTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                FrameContainer.GestureRecognizers.Add(featuredTapGesture);

                // Column 0 takes whatever width remains after the Auto column 1 has sized itself
                // to the 100-wide image.
                Grid gridLayout = new Grid()
                {
                    ColumnDefinitions = {
                         new ColumnDefinition { Width = GridLength.Star },
                         new ColumnDefinition { Width = GridLength.Auto}
                    }
                };

                StackLayout textLayout = new StackLayout()
                {
                    Spacing = 0,
                    Padding = 5
                };

                            Label title = new Label
                            {
                                Style = (Style)Application.Current.Resources["StyleSpecialDealTitle"],
                                TextColor = (Color)Application.Current.Resources["White"]
                            };
                            title.SetBinding(Label.TextProperty, new Binding("ProductName"));
                            textLayout.Children.Add(title);

                            //description
                            Label sub_title = new Label()
                            {
                                TextColor = (Color)Application.Current.Resources["White"],
                                MaxLines = 6,
                                LineBreakMode = LineBreakMode.TailTruncation
                            };
                            sub_title.SetBinding(Label.TextProperty, new Binding("Description"));
                            // A dynamic resource keeps the font size tied to TinySize after the
                            // card is created, unlike the colors above, which are cast and copied
                            // once.
                            sub_title.SetDynamicResource(Label.FontSizeProperty, "TinySize");
                            textLayout.Children.Add(sub_title);

                gridLayout.Children.Add(textLayout);

                // HeightRequest 100 matches the frame's height, and the frame has zero padding, so
                // the image spans the full card height.
                CustomImage image = new CustomImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    WidthRequest = 100
                };

                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageURL"));

                //if image exists, show
                Grid imageLayout = new Grid()
                {
                    BackgroundColor = Color.White,
                    Children = { image },
                };
                Grid.SetColumn(imageLayout, 1);

                // The white background belongs to imageLayout, so hiding it through the converter
                // removes the white panel along with the image.
                imageLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ImageURL", converter: Application.Current.Resources["StringNullOrEmptyBoolConverter"] as IValueConverter));

                gridLayout.Children.Add(imageLayout);

                FrameContainer.Content = gridLayout;

                return FrameContainer;
            });
        }
    }
}
