using JalteTo.Mobile.Core.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class BeautyTipsDetailView : JalteTo.Mobile.Core.Base.ContentPageBase
    {
        /// <summary>
        /// Template for one step of the beauty tip: title, text with tappable products, and media gallery.
        /// </summary>
        private View CreateBeautyTipStepView()
        {
            var stackLayout = new StackLayout { Margin = new Thickness(0, 0, 0, 20) };

            var nameLabel = new Label { Style = (Style)FindResource("SubTitleLabelStyle") };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            stackLayout.Children.Add(nameLabel);

            var textLabel = new Label();
            textLabel.SetBinding(Label.FormattedTextProperty, "Text");
            var tappedBehavior = new PatternTappedBehavior
            {
                HashtagColor = (Color)FindResource("Accent"),
                SearchText = "product"
            };
            // The binding goes through the page's BindingContext instead of the step's, because
            // inside the template the label's own context is a single step, which does not hold the
            // product command.
            tappedBehavior.SetBinding(PatternTappedBehavior.CommandProperty,
                new Binding("BindingContext.CommandProductTapped", source: beautyTipsDetailView));
            textLabel.Behaviors.Add(tappedBehavior);
            stackLayout.Children.Add(textLabel);

            var mediaCollection = new CollectionView { HeightRequest = 100 };
            mediaCollection.SetBinding(ItemsView.ItemsSourceProperty, "BeautyTipMedias");
            // The gallery is hidden when the converter maps the tip's media list to false, so an
            // empty gallery takes no vertical space.
            mediaCollection.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BeautyTipMedias", converter: (IValueConverter)FindResource("CountToBoolConverter")));
            // The selector chooses the item template per media entry, so pictures and videos can
            // render differently in the same list.
            mediaCollection.ItemTemplate = (DataTemplate)FindResource("MediaTemplateSelector");
            mediaCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 10 };
            stackLayout.Children.Add(mediaCollection);

            return stackLayout;
        }

        /// <summary>
        /// The page resources are looked up first, then the application resources, so a page-level
        /// style overrides an app-wide one with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // A key missing from both dictionaries makes this indexer throw instead of returning
            // null.
            return Application.Current.Resources[key];
        }
    }
}
