/*
 * Builds, in code, the view for one media item: a white, rounded, 150-wide frame holding a two-row
 * grid with a large font-icon label above a bold, centred description of at most three lines.
 * Tapping the frame runs a command taken from the nearest enclosing page's view model and passes
 * it the tapped item. The text comes from each item's binding context, and the styling comes from
 * the application's resource dictionary.
 */
using JalteTo.Mobile.Core;
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using Cyvolin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        private sealed partial class InstagramMediaTemplate
        {
            #region  --      Methdods        --

            /// <summary>
            /// Loads the data template.
            /// </summary>
            /// <returns>The root view of the media item template.</returns>
            internal object LoadDataTemplate()
            {
                // Tap Gesture
                var tapGesture = new TapGestureRecognizer();
                // The command lives on the page's view model, not on the item, so FindAncestor
                // walks up the visual tree to the first ContentPageBase and reads
                // CommandMediaTapped from its BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandMediaTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                // Path "." passes the item's whole binding context as the parameter, so the
                // handler receives the tapped media object.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // Label Where Text is the Media Description
                var descriptionLabel = new Label
                {
                    TextColor = (Color)Application.Current.Resources["PrimaryDark"],
                    Padding = 5d,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MaxLines = 3,
                };
                // Row 1 is the Star row, so the description fills whatever height is left after
                // the Auto row, where the icon sits by default in row 0.
                Grid.SetRow(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Media_Description"));
                // A dynamic resource follows later changes to "LittleSize", unlike the one-time
                // colour and style lookups.
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");

                // Outer Frame
                return new Frame()
                {
                    BackgroundColor = (Color)Application.Current.Resources[ "White" ], Padding = 0, CornerRadius = 5, WidthRequest = 150d,
                    GestureRecognizers = { tapGesture },
                    // Inner Content
                    Content = new Grid // Inner Grid
                    {
                        RowSpacing = 0,
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Star}
                        },
                        Children =
                        {
                            // Image Icon
                            new Label { Style = (Style) Application.Current.Resources["FontIconLabel"], Text = "\uDB80\uDEFE" , TextColor = Color.Black, FontSize = 40, HorizontalOptions = LayoutOptions.Center},

                            descriptionLabel
                        }
                    }
                };
            }
            #endregion
        }
    }
}
