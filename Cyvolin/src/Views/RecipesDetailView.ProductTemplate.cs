/*
 * Builds, in code, the view for one recipe product: a rounded, tappable card showing the product's
 * round image and bold name. The card's binding context is the product item, so the image and name
 * bind straight to its properties. The tap command instead comes from the page's binding context
 * and receives the item as its parameter, while colours are looked up first in the page's
 * resources and then in the application's.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class RecipesDetailView : ContentPageBase
    {
        #region Templates

        private View LoadRecipeProductTemplate()
        {
            var productFrame = new Frame
            {
                BackgroundColor = (Color)FindStaticResource("Primary"),
                CornerRadius = 25f,
                Padding = new Thickness(10d)
            };
            // Places the card in column 1 of its parent, which takes effect only when that parent
            // is a Grid.
            Grid.SetColumn(productFrame, 1);

            var tapGesture = new TapGestureRecognizer();
            // The source is the page because the card's own binding context is the product item,
            // not the object holding the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandRecipeProductTapped", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            productFrame.GestureRecognizers.Add(tapGesture);

            var productGrid = new Grid();
            productGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            productGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // A corner radius of 20 on a 40 by 40 frame makes a circle, and zero padding lets the
            // image fill it.
            var imageFrame = new Frame
            {
                BackgroundColor = (Color)FindStaticResource("Primary"),
                Padding = new Thickness(0d),
                WidthRequest = 40d,
                HeightRequest = 40d,
                CornerRadius = 20f,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HasShadow = false
            };

            var productImage = new CustomImage
            {
                Aspect = Aspect.AspectFill
            };
            productImage.SetBinding(CachedImage.SourceProperty, new Binding("Product_MediaURL"));
            imageFrame.Content = productImage;
            productGrid.Children.Add(imageFrame);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)FindStaticResource("White")
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Product_Name"));
            productGrid.Children.Add(nameLabel);

            productFrame.Content = productGrid;
            return productFrame;
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // Reached when the page lacks the key; the indexer throws if the application lacks it
            // too, and null is returned only when there is no current application.
            return Application.Current?.Resources[key];
        }

        #endregion
    }
}
