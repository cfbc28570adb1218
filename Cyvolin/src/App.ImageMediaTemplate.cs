/*
 * Builds the image tile used in media lists: each item becomes a rounded frame filled with an
 * image from the item's MediaURL, and tapping the frame hands the item to the page's tap command.
 */
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cyvolin.ViewModels;
using System.Runtime.ExceptionServices;

namespace Cyvolin
{
    public partial class App : BaseApp
    {

        /// <summary>
        /// The image tile of the media lists (MediaTemplateSelector.ImageTemplate).
        /// </summary>
        private DataTemplate CreateImageMediaTemplate()
        {
            // The factory runs once per rendered item, so each tile gets its own frame, recognizer
            // and image.
            return new DataTemplate(() =>
            {

                var frame = new Frame { BackgroundColor = (Color)Application.Current.Resources["Primary"], Padding = new Thickness(0), CornerRadius = 5, WidthRequest=150 };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The item is the tile's BindingContext, so the command is found on the nearest
                // ContentPageBase ancestor's BindingContext instead.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase)), Path = "BindingContext.CommandMediaTapped" });
                // "." passes the whole media item as the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                var image = new JalteTo.Mobile.Controls.CustomImage { Aspect = Aspect.AspectFill };
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("MediaURL"));

                frame.Content = image;

                return frame;
            });
        }
    }
}
