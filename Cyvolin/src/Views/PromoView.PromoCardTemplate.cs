/*
 * Builds a promo card in code for use as a data template. Each card is a frame that, when tapped,
 * runs the page's promo-tapped command with the whole promo item. Inside the frame, a two-row grid
 * shows the product image above the product name. Colors and the converter are looked up once when
 * the card is created, first in the page's resources and then in the application's.
 */
namespace Cyvolin.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Collections.Generic;
    using JalteTo.Mobile.Controls;
    using JalteTo.Mobile.Core.Base;
    using FFImageLoading.Forms;
    
    
    public partial class PromoView : JalteTo.Mobile.Core.Base.ContentPageBase {
        
		/// <summary>
		/// Set root before calling LoadDataTemplate so the page's own resources are searched; if
		/// root is null, only application resources are used.
		/// </summary>
		private sealed class PromoCardTemplateLoader
		{
			internal object[] parentValues;
			internal PromoView root;

			internal object LoadDataTemplate()
			{
				// frame of promo card:
				Frame frame = new Frame();
				// Each card instance gets its own name scope, so names registered in one card do
				// not clash with another's.
				Xamarin.Forms.Internals.NameScope.SetNameScope(frame, new Xamarin.Forms.Internals.NameScope());
				// The cast throws InvalidCastException if the "Primary" resource is not a Color.
				frame.BackgroundColor = (Color)FindResource("Primary");
				frame.Padding = new Thickness(0);
				frame.CornerRadius = 5f;
				frame.BorderColor = (Color)FindResource("Primary");
				// frame gesture with
				// command: tap
				// and parameter which is the promo
				TapGestureRecognizer tapGesture = new TapGestureRecognizer();
				// The command is looked up on the nearest ContentPageBase ancestor's
				// BindingContext, not the card's own, because the card's context is the promo
				// item; the parameter binds "." so the whole promo is passed.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CommandPromoTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tapGesture);

				Grid grid = new Grid();
				// Fixed row heights of 125 and 75 give a card 200 units tall, since the frame
				// padding is zero.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(125) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });

				// product image
				Grid imageGrid = new Grid();
				imageGrid.BackgroundColor = Color.White;
				// The image area's visibility comes from Product_MediaURL passed through a
				// converter resource.
				imageGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Product_MediaURL", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
				CustomImage image = new CustomImage();
				image.SetBinding(CachedImage.SourceProperty, new Binding("Product_MediaURL"));
				image.VerticalOptions = LayoutOptions.FillAndExpand;
				image.Aspect = Aspect.AspectFit;
				imageGrid.Children.Add(image);
				grid.Children.Add(imageGrid);

				// product name
				Label label = new Label();
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.Padding = new Thickness(5, 0);
				Grid.SetRow(label, 1);
				label.SetBinding(Label.TextProperty, new Binding("Product_Name"));
				label.LineBreakMode = LineBreakMode.TailTruncation;
				label.MaxLines = 4;
				// Unlike the FindResource values, a dynamic resource follows later changes to
				// "LittleSize".
				label.SetDynamicResource(Label.FontSizeProperty, "LittleSize");
				label.TextColor = (Color)FindResource("White");
				grid.Children.Add(label);

				frame.Content = grid;
				return frame;
			}

			private object FindResource(string key)
			{
				object value;
				if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
					return value;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				// Reached only when neither the page nor the application defines the key.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}

		private sealed partial class ItemTemplateLoader
		{
			internal object[] parentValues;
			internal PromoView root;
		}
    }
}
