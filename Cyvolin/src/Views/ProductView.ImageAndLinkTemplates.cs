using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class ProductView : ContentPageBase
    {
        /// <summary>
        /// One photo of the product's picture carousel.
        /// </summary>
        private object LoadProductImageTemplate()
        {
                CustomImage image = new CustomImage()
                {
                    Aspect = Aspect.AspectFit,
                };
                image.SetBinding(CustomImage.SourceProperty, "MediaURL");
                // Zero padding lets the image reach the rounded corners.
                Frame frame = new Frame { BackgroundColor = Color.Transparent, CornerRadius = 10, Padding = new Thickness(0), Content = image };

                return frame;
        }

        /// <summary>
        /// One web link of the product; tapping it opens the link.
        /// </summary>
        private object LoadProductLinkTemplate()
        {
                Label label = new Label()
                {
                    TextDecorations = TextDecorations.Underline,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)Application.Current.Resources["Accent"],
                };
                // Resolved against the link item, so this shows its MediaURL.
                label.SetBinding(Label.TextProperty, "MediaURL");

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // The item's binding context is the link, not the view model, so the
                // command is looked up through the page's own BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandProductLinkTapped", source: this));
                // "." passes the bound item, the link, as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                label.GestureRecognizers.Add(tapGesture);

                return label;
        }
    }
}
