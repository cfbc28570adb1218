/*
 * Builds, in code, the visual tree for one event card: a rounded Frame holding a two-column Grid
 * with date, name and description text on the left and an optional image on the right. Each
 * element reads its data through bindings to the card's BindingContext, and a tap sends that bound
 * item to a command on the enclosing page's view model.
 */
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Cyvolin
{
    public partial class App : BaseApp
    {
        Frame LoadEventCardTemplate()
        {
            // Values read through the Resources indexer are fixed when the card is built; a
            // missing key or a value of another type throws here.
            var frame = new Frame
            {
                BackgroundColor = (Color)Application.Current.Resources["Primary"],
                CornerRadius = 10,
                Padding = 0,
                BorderColor = (Color)Application.Current.Resources["Primary"],
                HeightRequest = 100,
            };
            var tap = new TapGestureRecognizer();
            // The card's own BindingContext is the event item, so the command is looked up on the
            // BindingContext of the nearest ContentPageBase ancestor instead.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "BindingContext.CommandEventTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
            // Binding "." passes the card's own bound item as the parameter, so the command learns
            // which event was tapped.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);
            var mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 0 takes all leftover width for text; column 1 sizes to the image grid, so
            // when that grid is hidden the text spans the card.
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var contenedorInfo = new StackLayout
            {
                Spacing = 0,
                Padding = 5
            };

            var dateLabel = new Label()
            {
                TextColor = (Color)Application.Current.Resources["White"],
            };
            dateLabel.SetBinding(Label.TextProperty, "DisplayDateTimeFrom");
            // Unlike the indexer lookups, SetDynamicResource keeps following the resource if its
            // value is replaced at runtime.
            dateLabel.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
            contenedorInfo.Children.Add(dateLabel);

            var nameLabel = new Label()
            {
                Style = (Style)Application.Current.Resources["StyleSpecialDealTitle"],
                TextColor = (Color)Application.Current.Resources["White"],
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            contenedorInfo.Children.Add(nameLabel);

            var descriptionLabel = new Label()
            {
                MaxLines = 6,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)Application.Current.Resources["White"],
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "TinySize");
            contenedorInfo.Children.Add(descriptionLabel);

            // With no column set, the text stack lands in column 0.
            mainGrid.Children.Add(contenedorInfo);

            var imageGrid = new Grid()
            {
                BackgroundColor = Color.White
            };
            Grid.SetColumn(imageGrid, 1);
            // The grid and the image bind visibility to ImageURL through the same converter, so
            // the white backdrop and the picture show or hide together.
            imageGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ImageURL", converter: (IValueConverter)Application.Current.Resources["StringNullOrEmptyBoolConverter"]));

            var image = new CustomImage()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 100,
                HeightRequest = 100
            };
            image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ImageURL");
            image.SetBinding(VisualElement.IsVisibleProperty, new Binding("ImageURL", converter: (IValueConverter)Application.Current.Resources["StringNullOrEmptyBoolConverter"]));
            imageGrid.Children.Add(image);

            mainGrid.Children.Add(imageGrid);
            frame.Content = mainGrid;

            return frame;
        }
    }
}
