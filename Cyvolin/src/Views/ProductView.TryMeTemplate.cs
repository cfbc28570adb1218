/*
 * Builds, in code, a data template for list items along with a lookup for the colour resources it
 * uses. Each item becomes a rounded card with an image above a name. Tapping the card runs a
 * command from the hosting page's binding context and passes the tapped item. Colours are looked
 * up each time an item is created, while the font size stays linked as a dynamic resource.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Cyvolin.Views
{
    public partial class ProductView : ContentPageBase
    {
        private DataTemplate CreateTryMeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The item is the BindingContext inside the template, so the command is bound from
                // the nearest ancestor ContentPageBase's binding context instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandTryMeItemTapped",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // Binding "." passes the whole item object as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var image = new CustomImage
                {
                    HeightRequest = 75,
                    WidthRequest = 150,
                    VerticalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFill
                };
                // The image stays in row 0, the Auto row, which sizes to its 75 height request.
                image.SetBinding(CachedImage.SourceProperty, "MediaURL");

                var nameLabel = new Label
                {
                    Padding = new Thickness(5, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 4,
                    TextColor = (Color)FindStaticResource("White")
                };
                // The Star row takes what is left of the frame's 150 height, roughly 75, for up to
                // four truncated lines.
                Grid.SetRow(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // Because this is a dynamic resource, a later change to LittleSize also resizes
                // labels that already exist.
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                var contentGrid = new Grid();
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                contentGrid.Children.Add(image);
                contentGrid.Children.Add(nameLabel);

                var frame = new Frame
                {
                    BackgroundColor = (Color)FindStaticResource("Primary"),
                    Padding = new Thickness(0),
                    CornerRadius = 5,
                    HeightRequest = 150,
                    Content = contentGrid
                };
                // The gesture sits on the frame, so the whole card responds to a tap.
                frame.GestureRecognizers.Add(tapGesture);

                var rootGrid = new Grid
                {
                    Padding = new Thickness(5)
                };
                rootGrid.Children.Add(frame);

                return rootGrid;
            });
        }

        /// <summary>
        /// Page resources are checked before application resources, so a page key overrides an
        /// application key. If neither has the key this returns null, and the (Color) casts above
        /// then throw, so both keys must be defined.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
