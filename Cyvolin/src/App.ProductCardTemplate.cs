/*
 * Builds, in code, the visual tree for one product card: a padded stack holding a rounded frame
 * whose grid puts title and description text in a stretching left column and an image on a white
 * background in an auto-sized right column. Tapping the card sends the bound item to a command
 * found on the nearest ancestor page's binding context. Colors, styles and a converter are read
 * from application resources when the tree is built, so those keys must exist or the lookup
 * throws.
 */
namespace Cyvolin
{
	using Xamarin.Forms;

	using JalteTo.Mobile.Controls;
	using JalteTo.Mobile.Core.Base;

	public partial class App : BaseApp
	{
		private sealed class ProductCardTemplate
		{
			internal object LoadDataTemplate()
			{
				var resourceDictionary = Application.Current.Resources;

				var container = new StackLayout
				{
					Padding = new Thickness(8, 0)
				};

				var card = new Frame
				{
					BackgroundColor = (Color)resourceDictionary["Primary"],
					BorderColor = (Color)resourceDictionary["Primary"],
					CornerRadius = 10,
					Padding = 0,
					HeightRequest = 95,

				};

				var ImageGestureRecognizer = new TapGestureRecognizer();
				// The card's BindingContext is the product item, so the command is looked up on
				// the binding context of the first ContentPageBase ancestor instead.
				ImageGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandFeaturedProductTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
				// The path "." passes the whole product item as the command parameter.
				ImageGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				card.GestureRecognizers.Add(ImageGestureRecognizer);

				var gride_feature = new Grid();

				var gride_feature_column = new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				};

				var gride_feature_column_auto = new ColumnDefinition
				{
					Width = GridLength.Auto
				};

				gride_feature.ColumnDefinitions.Add(gride_feature_column);
				gride_feature.ColumnDefinitions.Add(gride_feature_column_auto);


				var stack = new StackLayout
				{
					Spacing = 0,
					Padding = 5
				};

				var label_title = new Label
				{
					Style = (Style)resourceDictionary["StyleSpecialDealTitle"],
					TextColor = (Color)resourceDictionary["White"],

				}; label_title.SetBinding(Label.TextProperty, new Binding("ProductName"));

				stack.Children.Add(label_title);

				var label_description = new Label
				{
					MaxLines = 6,
					LineBreakMode = LineBreakMode.TailTruncation,
					TextColor = (Color)resourceDictionary["White"]

				}; label_description.SetBinding(Label.TextProperty, new Binding("Description"));
				// Unlike the one-time resource lookups above, a dynamic resource follows later
				// changes to the TinySize entry.
				label_description.SetDynamicResource(Label.FontSizeProperty, "TinySize");

				stack.Children.Add(label_description);

				gride_feature.Children.Add(stack);

				var image_C = new CustomImage
				{
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFit,
					HeightRequest = 100,
					WidthRequest = 100

				};
				image_C.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImageURL"));


				var gride_image = new Grid()
				{
					Padding = 0
				};

				// Visibility comes from the converter's result for ImageURL, so a card can show
				// text with no image cell.
				gride_image.SetBinding(Grid.IsVisibleProperty, new Binding("ImageURL", BindingMode.Default, (IValueConverter)resourceDictionary["StringNullOrEmptyBoolConverter"], null, null, null));

				// Column 1 is the Auto column, so the image cell takes only the width it needs.
				// The text stack has no column set, so it stays in column 0, the star column, and
				// fills the rest.
				gride_image.SetValue(Grid.ColumnProperty, 1);

				gride_image.SetValue(VisualElement.BackgroundColorProperty, Color.White);

				gride_image.Children.Add(image_C);

				gride_feature.Children.Add(gride_image);
				card.Content = gride_feature;

				container.Children.Add(card);

				return container;
			}
		}
	}
}
