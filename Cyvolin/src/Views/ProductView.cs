/*
 * Builds a product detail page in code: an accent header holding the product name and an image
 * carousel, above a tab view with description, try-me and promos tabs. Its elements bind by path
 * to the page's binding context, with ViewModelLocator auto-wiring switched on. When that context
 * is not a ProductViewModel, the carousel block is hidden.
 */
using JalteTo.Mobile.Controls.Converters;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Behaviors;
using JalteTo.Mobile.Core.Extensions;
using Cyvolin.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Cyvolin.Views
{
    public partial class ProductView : ContentPageBase
    {
        StackLayout stk_iOS;
        IndicatorView indicatorView_iOS;
        CollectionView collectionTryMe;

        public ProductView()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so stk_iOS is already assigned whenever the
            // handler runs.
            BindingContextChanged += ProductView_BindingContextChanged;
        }

        void ProductView_BindingContextChanged(object sender, System.EventArgs e)
        {
            // The try-me list and the carousel indicator follow the view model through their
            // bindings (TryMeModels, ProductImageSource); any other context hides the carousel block.
            if (!(BindingContext is ProductViewModel))
            {
                stk_iOS.IsVisible = false;
            }
        }

        void InitializeComponent()
        {
            var inverseBoolConverter = new InverseBoolConverter();
            var countToBoolConverter = new CountToBoolConverter();
            var stringNullOrEmptyBoolConverter = new StringNullOrEmptyBoolConverter();

            Resources = new ResourceDictionary();
            Resources.Add(new Style(typeof(TabViewItem))
            {
                Setters =
                {
                    new Setter { Property = TabViewItem.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("LabelColor") },
                    new Setter { Property = TabViewItem.TextColorSelectedProperty, Value = StaticResource("Accent") },
                    new Setter { Property = TabViewItem.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });
            Resources.Add("InverseBoolConverter", inverseBoolConverter);
            Resources.Add("CountToBoolConverter", countToBoolConverter);
            Resources.Add("StringNullOrEmptyBoolConverter", stringNullOrEmptyBoolConverter);
            Resources.Add("NullToBoolConverter", new NullToBoolConverter());

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            Shell.SetNavBarHasShadow(this, false);

            var contactUsItem = new ToolbarItem { Text = Translate("ContactUs") };
            contactUsItem.SetBinding(MenuItem.CommandProperty, "CommandContactUsTapped");
            ToolbarItems.Add(contactUsItem);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Accent-coloured band behind the upper part of the header
            var headerBackground = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            headerBackground.Children.Add(new BoxView { BackgroundColor = (Color)StaticResource("Accent") });
            rootGrid.Children.Add(headerBackground);

            var headerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var nameLabel = new Label
            {
                Style = (Style)StaticResource("PageTitleLabelStyle"),
                TextColor = (Color)StaticResource("White")
            };
            nameLabel.SetBinding(Label.TextProperty, "Product.Name");
            Grid.SetRow(nameLabel, 1);
            headerGrid.Children.Add(nameLabel);

            indicatorView_iOS = new IndicatorView { Margin = new Thickness(5) };

            var imageCarousel = new CarouselView
            {
                HeightRequest = 200,
                IndicatorView = indicatorView_iOS,
                PeekAreaInsets = new Thickness(30),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    ItemSpacing = 15
                },
                ItemTemplate = new DataTemplate(LoadProductImageTemplate)
            };
            imageCarousel.SetBinding(ItemsView.ItemsSourceProperty, "ProductImageSource");
            imageCarousel.SetBinding(CarouselView.LoopProperty, "IsCarouselVisible", BindingMode.TwoWay);

            stk_iOS = new StackLayout { Children = { imageCarousel, indicatorView_iOS } };

            var carouselContainer = new StackLayout { Children = { stk_iOS } };
            Grid.SetRow(carouselContainer, 2);
            headerGrid.Children.Add(carouselContainer);
            rootGrid.Children.Add(headerGrid);

            // Description tab
            var descriptionContent = new StackLayout
            {
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness()
            };

            var collapsedDescription = new StackLayout { Spacing = 0 };
            collapsedDescription.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDescriptionExpanded", converter: inverseBoolConverter));
            collapsedDescription.GestureRecognizers.Add(CreateReadMoreTap());

            var shortDescriptionLabel = new Label
            {
                MaxLines = 5,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            shortDescriptionLabel.SetBinding(Label.TextProperty, "Product.FullDescription");
            shortDescriptionLabel.GestureRecognizers.Add(CreateReadMoreTap());
            collapsedDescription.Children.Add(shortDescriptionLabel);

            var readMoreLabel = new Label
            {
                Text = Translate("ReadMore"),
                Style = (Style)StaticResource("LinkLabelStyle")
            };
            readMoreLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Product.FullDescription", converter: stringNullOrEmptyBoolConverter));
            readMoreLabel.GestureRecognizers.Add(CreateReadMoreTap());
            collapsedDescription.Children.Add(readMoreLabel);

            descriptionContent.Children.Add(new StackLayout { Children = { collapsedDescription } });

            var fullDescriptionLabel = new Label();
            fullDescriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDescriptionExpanded");
            fullDescriptionLabel.SetBinding(Label.TextProperty, "Product.FullDescription");
            descriptionContent.Children.Add(fullDescriptionLabel);

            var categorySpan = new Span();
            categorySpan.SetBinding(Span.TextProperty, "Product.DisplayOnlineCategoryInline");
            var classificationLabel = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("Classification"), FontAttributes = FontAttributes.Bold },
                        new Span { Text = ": ", FontAttributes = FontAttributes.Bold },
                        categorySpan
                    }
                }
            };
            classificationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Product.DisplayOnlineCategoryInline", converter: stringNullOrEmptyBoolConverter));
            descriptionContent.Children.Add(classificationLabel);

            var profileLabel = new Label();
            profileLabel.SetBinding(Label.FormattedTextProperty, "Product.DisplayProductProfileInline");
            var hashtagBehavior = new HashtagTappedBehavior { HashtagColor = (Color)StaticResource("LabelColor") };
            hashtagBehavior.SetBinding(HashtagTappedBehavior.CommandProperty, new Binding("BindingContext.CommandProductProfileTapped", source: this));
            profileLabel.Behaviors.Add(hashtagBehavior);
            descriptionContent.Children.Add(profileLabel);

            var externalLinksLabel = new Label
            {
                Text = Translate("ExternalLinks"),
                Style = (Style)StaticResource("SubTitleLabelStyle")
            };
            externalLinksLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductLinkSource", converter: countToBoolConverter));
            descriptionContent.Children.Add(externalLinksLabel);

            var linksLayout = new StackLayout();
            linksLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ProductLinkSource");
            BindableLayout.SetItemTemplate(linksLayout, new DataTemplate(LoadProductLinkTemplate));
            descriptionContent.Children.Add(linksLayout);

            var descriptionGrid = new Grid { Margin = (Thickness)StaticResource("PaddingAllMargins") };
            descriptionGrid.Children.Add(new ScrollView
            {
                Style = (Style)StaticResource("PageScrollViewStyle"),
                Content = descriptionContent
            });

            var descriptionTab = new TabViewItem
            {
                Text = Translate("Description"),
                Content = descriptionGrid
            };

            // Try me tab
            collectionTryMe = new CollectionView
            {
                EmptyView = new Label
                {
                    Text = Translate("EmptyCollection"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                },
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 3 },
                ItemTemplate = CreateTryMeItemTemplate()
            };
            collectionTryMe.SetBinding(ItemsView.ItemsSourceProperty, "TryMeModels");
            collectionTryMe.SetBinding(VisualElement.IsVisibleProperty, new Binding("TryMeModels", converter: countToBoolConverter));

            var tryMePlaceholder = new CollectionView();
            tryMePlaceholder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", converter: inverseBoolConverter, source: collectionTryMe));

            var tryMeGrid = new Grid { Margin = (Thickness)StaticResource("PaddingAllMargins") };
            tryMeGrid.Children.Add(collectionTryMe);
            tryMeGrid.Children.Add(tryMePlaceholder);

            var tryMeTab = new TabViewItem
            {
                Text = Translate("TryMe"),
                Content = tryMeGrid
            };

            // Promos tab
            var promosCollection = new CollectionView
            {
                Margin = new Thickness(0, 30, 0, 0),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10 },
                ItemTemplate = new DataTemplate(() => new OutletPromoTemplate { parentValues = new object[] { this } }.LoadDataTemplate())
            };
            promosCollection.SetBinding(ItemsView.ItemsSourceProperty, "OutletPromos");

            var promosGrid = new Grid { Margin = (Thickness)StaticResource("PaddingAllMargins") };
            promosGrid.Children.Add(promosCollection);

            var promosTab = new TabViewItem
            {
                Text = Translate("Promos"),
                Content = promosGrid
            };

            var tabView = new TabView
            {
                TabIndicatorColor = (Color)StaticResource("Accent"),
                Padding = (Thickness)StaticResource("PaddingHorizontalMargins")
            };
            tabView.TabItems.Add(descriptionTab);
            tabView.TabItems.Add(tryMeTab);
            tabView.TabItems.Add(promosTab);
            Grid.SetRow(tabView, 2);
            rootGrid.Children.Add(tabView);

            Content = rootGrid;
        }

        /// <summary>
        /// A new recognizer per call gives each of the three read-more elements its own instance,
        /// each bound to CommandReadMore through that element's context.
        /// </summary>
        static TapGestureRecognizer CreateReadMoreTap()
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandReadMore");
            return tap;
        }

        static object StaticResource(string key)
        {
            // Reads application-level resources, not the Resources dictionary this page builds.
            return Application.Current.Resources[key];
        }

        static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
