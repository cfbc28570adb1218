/*
 * Builds one recipe section's view in code and looks up its styles and converters by key. Each
 * section stacks a name label, a tappable rich-text label and a horizontal media strip, all bound
 * to the section object set as BindingContext.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class RecipesDetailView: ContentPageBase
    {
        private View CreateRecipeSectionView()
        {
            var sectionLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 20),
            };

            var nameLabel = new Label
            {
                Style = (Style)GetStaticResource("SubTitleLabelStyle"),
            };
            // Bindings without a source resolve against the section's own BindingContext, so Name,
            // Text and RecipeMedias must be properties of that object.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            sectionLayout.Children.Add(nameLabel);

            var textLabel = new Label();
            textLabel.SetBinding(Label.FormattedTextProperty, new Binding("Text"));
            var productTappedBehavior = new JalteTo.Mobile.Core.Behaviors.PatternTappedBehavior
            {
                HashtagColor = (Color)GetStaticResource("Accent"),
                SearchText = "product",
            };
            // With this source, the path resolves on that element's BindingContext instead of the
            // section's, so product taps reach the page-level command.
            productTappedBehavior.SetBinding(JalteTo.Mobile.Core.Behaviors.PatternTappedBehavior.CommandProperty, new Binding("BindingContext.CommandProductTapped", source: recipesDetailView));
            textLabel.Behaviors.Add(productTappedBehavior);
            sectionLayout.Children.Add(textLabel);

            var mediaCollectionView = new CollectionView
            {
                HeightRequest = 100,
            };
            mediaCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("RecipeMedias"));
            // The converter turns RecipeMedias into a visibility flag, so a section without media
            // hides the 100-unit-high strip.
            mediaCollectionView.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecipeMedias", converter: (IValueConverter)GetStaticResource("CountToBoolConverter")));
            mediaCollectionView.ItemTemplate = (DataTemplate)GetStaticResource("MediaTemplateSelector");
            mediaCollectionView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                ItemSpacing = 10,
            };
            sectionLayout.Children.Add(mediaCollectionView);

            return sectionLayout;
        }

        private object GetStaticResource(string key)
        {
            // Page resources take precedence over application resources that use the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The dictionary indexer throws KeyNotFoundException for an unknown key, while a null
            // Application.Current yields null.
            return Application.Current?.Resources[key];
        }
    }
}
