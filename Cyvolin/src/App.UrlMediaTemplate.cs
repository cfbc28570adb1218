/*
 * Builds the card shown for each URL media item: a white, rounded frame holding a two-row grid,
 * with a fixed icon above the item's description. A tap on the card runs CommandMediaTapped from
 * the nearest ContentPageBase ancestor's binding context and passes the item itself. Colors and
 * styles are read from application resources when each card is built, so those keys must be
 * present then.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        /// <summary>
        /// Builds the card template of a URL (web link) media item; the template factory runs once per
        /// realized item, so every card gets its own controls and tap recognizer.
        /// </summary>
        protected override DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() => {
                var frame = new Frame
                {
                    BackgroundColor = (Color)Resources["White"],
                    Padding = 0,
                    CornerRadius = 5,
                    WidthRequest = 150,
                };

                var tap = new TapGestureRecognizer();
                // The card's own binding context is the media item, so the command is taken from
                // the view model of the enclosing ContentPageBase, found by walking up the visual
                // tree.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandMediaTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // "." binds to the card's whole binding context, so the tapped media item is the
                // command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                // Row 0 sizes to the icon, and row 1 takes the remaining height for the
                // description.
                var grid = new Grid()
                {
                    RowSpacing = 0,
                    RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                }
                };
                #region Head
                var iconLabel = new Label
                {
                    TextColor = (Color)Resources["PrimaryDark"],
                    Style = (Style)Resources["FontIconLabel"],
                    Text = "\uDB81\uDD9F",
                    FontSize = 40,
                    HorizontalOptions = LayoutOptions.Center
                };

                // No row is set, so the icon lands in row 0 by default.
                grid.Children.Add(iconLabel);

                #endregion

                #region Main

                var descriptionLabel = new Label
                {
                    TextColor = (Color)Resources["PrimaryDark"],
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MaxLines = 3
                };

                // As a dynamic resource, the font size follows later changes to "LittleSize".
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
                descriptionLabel.SetBinding(Label.TextProperty, "Media_Description");

                descriptionLabel.Padding = 5;
                // Places the description in the star-sized row below the icon.
                descriptionLabel.SetValue(Grid.RowProperty, 1);
                descriptionLabel.FontAttributes = FontAttributes.Bold;

                grid.Children.Add(descriptionLabel);

                #endregion

                frame.Content = grid;
                return frame;
            });
        }
    }
}
