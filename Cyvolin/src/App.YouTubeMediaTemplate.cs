/*
 * Builds the item template for media entries. Each item shows as a fixed-width rounded frame with
 * an icon glyph above a bound description. A tap anywhere on the frame sends that item to the
 * media command of the hosting page's view model.
 */
using System.Runtime.CompilerServices;
using Cyvolin.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        private DataTemplate CreateYouTubeMediaTemplate()
        {
            // The factory lambda runs once for each created item, so each item gets its own
            // controls and recognizer, and the resource lookups inside happen at that point.
            return new DataTemplate(() =>
            {
                var iconLabel = new Label
                {
                    Style = (Style)Resources["FontIconLabel"],
                    Text = "\uDB81\uDDC3",
                    TextColor = Color.Red,
                    FontSize = 40,
                    HorizontalOptions = LayoutOptions.Center
                };

                var descriptionLabel = new Label
                {
                    TextColor = (Color)Resources["PrimaryDark"],
                    Padding = new Thickness(5),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MaxLines = 3
                };
                // Row 1 is the star row, so the description fills the height left below the
                // Auto-sized icon row; iconLabel stays in row 0 by default.
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, "Media_Description");
                // A dynamic resource lets the font size follow later changes to "LittleSize"
                // without rebuilding the items.
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                var grid = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };
                grid.Children.Add(iconLabel);
                grid.Children.Add(descriptionLabel);

                var tapGesture = new TapGestureRecognizer();
                // The item's own binding context is the media entry, so the command is resolved
                // from the BindingContext of the nearest ContentPageBase ancestor.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandMediaTapped",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // "." passes the whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var frame = new Frame
                {
                    BackgroundColor = (Color)Resources["LabelColor"],
                    Padding = new Thickness(0),
                    CornerRadius = 5,
                    WidthRequest = 150,
                    Content = grid
                };
                // Attaching the recognizer to the frame makes taps on the icon, text or frame
                // background all fire the command.
                frame.GestureRecognizers.Add(tapGesture);

                return frame;
            });
        }
    }
}
