using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductView : ContentPageBase
    {
        Produk product = new Produk();
        public ProductView()
        {
            InitializeComponent();
            // This constructor sets no gallery template, layout or items.
            this.BindingContext = new ProductViewModel();
        }

        public ProductView(Produk p)
        {
            InitializeComponent();
            product = p;
            this.BindingContext = new ProductViewModel(p);
            collectionTryMe.ItemTemplate = new DataTemplate(() =>
            {
                CustomImage image = new CustomImage()
                {
                    Aspect = Aspect.AspectFit,
                };
                image.SetBinding(CustomImage.SourceProperty, "MediaURL");
                // Zero padding lets the image reach the rounded corners.
                Frame frame = new Frame { BackgroundColor = Color.Transparent, CornerRadius = 10, Padding = new Thickness(0), Content = image };

                return frame;
            });
            // Mandatory centre snapping makes every swipe settle with one item centred.
            collectionTryMe.ItemsLayout = new GridItemsLayout(new PlatformSpan(1080f, 1200), ItemsLayoutOrientation.Horizontal) { SnapPointsType = SnapPointsType.Mandatory, SnapPointsAlignment = SnapPointsAlignment.Center, HorizontalItemSpacing = 0, VerticalItemSpacing = 0 };

            // Assumes the view model exposes at least one content entry; an empty ListContents
            // throws here.
            ProductViewModel.AssetContent vc = (this.BindingContext as ProductViewModel).ListContents[0];
            collectionTryMe.ItemsSource = vc.MetaData.MediaContents;
            collectionTryMe.Header = vc;
            collectionTryMe.HeaderTemplate = new DataTemplate(() =>
            {
                Label label = new Label()
                {
                    TextDecorations = TextDecoration.Underline,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)Application.Current.Resources["Accent"],
                };
                // Resolved against the header item, so this shows the content entry's MediaURL.
                label.SetBinding(Label.TextProperty, "MediaURL");

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // The header's binding context is the content entry, not the view model, so the
                // command is looked up through the page's own BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandProductLinkTapped", source: productView));
                // "." passes the header's bound item, the content entry, as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                label.GestureRecognizers.Add(tapGesture);

                return label;
            });
        }
    }
}
