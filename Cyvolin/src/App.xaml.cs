/*
 * Sets up the application by registering item templates in the app resources under keys the pages
 * look up. It then loads settings and the theme, opens the local database and picks the start page
 * from the login state. The media selector mixes templates built in code with one defined in XAML.
 * A recipe card template is also built in code, and its tap command is resolved from the enclosing
 * page.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.LocalDatabases;
using Cyvolin.Services;
using Cyvolin.TemplateSelectors;
using Cyvolin.ViewModels;
using Cyvolin.Views;
using Plugin.Media;

using Xamarin.Forms;
using FFImageLoading.Forms;
using ZXing.Mobile;
using Xamarin.Forms.PancakeView;
using Cyvolin;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;
using JalteTo.Mobile.Controls;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        public App()
        {
            // This must run first because it loads the XAML resources that later lines read by
            // key, such as MediaTemplate. A missing key there throws.
            InitializeComponent();
            // The item templates the pages look up by key.
            Resources["EventDataTemplate"] = new DataTemplate(LoadEventCardTemplate);
            // Colors in this template are read only when items are created, so the resource values
            // present at that time are used, not the ones present now.
            Resources["FeaturedProductDataTemplate"] = AppFeaturedTemplate();
            Resources["NotificationDataTemplate"] = CreateNotificationTemplate();
            Resources["MediaTemplateSelector"] = new MediaTemplateSelector
            {
                ImageTemplate = CreateImageMediaTemplate(),
                URLTemplate = LoadDataTemplate(),
                YouTubeTemplate = CreateYouTubeMediaTemplate(),
                FacebookTemplate = (DataTemplate)Resources["MediaTemplate"],
                InstagramTemplate = new DataTemplate(() => new InstagramMediaTemplate().LoadDataTemplate())
            };

            // Settings come before the database: its schema upgrade logs the user out.
            SettingsService = ViewModelLocator.Resolve<ISettingsService>();
            SettingsService.LoadTheme();
            LocalDatabase = new MainDatabase();

            // A logged-in user goes straight to the shell. Anyone else gets the login view wrapped
            // in a NavigationPage, which gives it a navigation stack to push further pages onto.
            MainPage = SettingsService.IsLoggedIn ? (Page)new AppShellView() : new NavigationPage(new LoginView());
        }

        /// <summary>
        /// Builds one recipe card. Returning object lets the method serve as a DataTemplate
        /// factory. It reads this app's own Resources, so Primary and White must already be loaded.
        /// </summary>
        private object LoadRecipeTemplate()
        {
            var container = new Grid
            {
                Padding = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };

            var frame = new Frame
            {
                BackgroundColor = (Color)Resources["Primary"],
                Padding = new Thickness(0),
                CornerRadius = 5f,
                WidthRequest = 150
            };

            var tap = new TapGestureRecognizer();
            // As with featured products, the command comes from the ancestor page's view model and
            // the tapped item is passed as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.CommandRecipeTapped",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            var content = new Grid();
            // The fixed rows of 150 and 50, together with the frame width of 150, give a square
            // image area above a 50-high name strip, for a card 200 high.
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
            content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var image = new CustomImage();
            image.SetBinding(CachedImage.SourceProperty, new Binding("MediaURL"));
            // AspectFill fills the square area and crops whatever overflows instead of leaving
            // empty bands.
            image.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
            content.Children.Add(image);

            var name = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 4
            };
            Grid.SetRow(name, 1);
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            name.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
            // The color is copied once, while the font size set just above stays tied to its
            // resource.
            name.TextColor = (Color)Resources["White"];
            content.Children.Add(name);

            frame.Content = content;
            container.Children.Add(frame);
            return container;
        }
    }
}
