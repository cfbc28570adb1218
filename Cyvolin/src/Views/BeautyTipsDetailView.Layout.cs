/*
 * Builds the page in code: a scrolling column of bound tip details, steps and products above a
 * like/comment bar, resolving styles through GetResource.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Controls.Converters;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;
using Cyvolin.ViewModels;

namespace Cyvolin.Views 
{
	public partial class BeautyTipsDetailView : ContentPageBase
	{	
		private BeautyTipsDetailView beautyTipsDetailView;
		private Button buttonLike;

		/// <summary>
		/// Checks the page's own dictionary first, then the application's; the cast throws if the
		/// stored value has another type.
		/// </summary>
		private T GetResource<T>(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			beautyTipsDetailView = this;
			StyleId = "beautyTipsDetailView";
			// The product template finds the page by this name (BeautyTipsDetailView.ProductTemplate).
			INameScope nameScope = new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName(StyleId, this);

			Resources = new ResourceDictionary
			{
				{ "CountToBoolConverter", new CountToBoolConverter() }
			};
			SetValue(ViewModelLocator.AutoWireViewModelProperty, true);

			// Toolbar
			var cameraIcon = new FontImageSource { Glyph = "\uDB80\uDD00" };
			cameraIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
			var cameraItem = new ToolbarItem { IconImageSource = cameraIcon };
			cameraItem.SetBinding(MenuItem.CommandProperty, "CommandCameraTapped");
			ToolbarItems.Add(cameraItem);

			var rootGrid = new Grid();
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Scrollable content
			var scrollView = new ScrollView { Style = GetResource<Style>("PageScrollViewStyle") };
			var contentLayout = new StackLayout();

			var titleLabel = new Label { Style = GetResource<Style>("PageTitleLabelStyle") };
			titleLabel.SetBinding(Label.TextProperty, "BeautyTip.Name");
			contentLayout.Children.Add(titleLabel);

			var authorLayout = new StackLayout
			{
				Spacing = 0,
				Padding = GetResource<Thickness>("PaddingHorizontalMargins")
			};
			var authorLabel = new Label { FontAttributes = FontAttributes.Bold };
			var authorText = new FormattedString();
			authorText.Spans.Add(new Span { Text = "by " });
			var authorSpan = new Span();
			authorSpan.SetBinding(Span.TextProperty, "BeautyTip.Author");
			authorText.Spans.Add(authorSpan);
			authorLabel.FormattedText = authorText;
			authorLayout.Children.Add(authorLabel);
			contentLayout.Children.Add(authorLayout);

			var viewsGrid = new Grid { Padding = GetResource<Thickness>("PaddingHorizontalMargins") };
			var viewsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 20
			};
			var viewsIconLabel = new Label
			{
				Style = GetResource<Style>("FontIconLabel"),
				Text = "\uDB80\uDE08",
				VerticalOptions = LayoutOptions.Center
			};
			viewsIconLabel.SetDynamicResource(Label.FontSizeProperty, "LargerSize");
			viewsLayout.Children.Add(viewsIconLabel);
			var viewsLabel = new Label { VerticalOptions = LayoutOptions.Center };
			viewsLabel.SetBinding(Label.TextProperty, "BeautyTip.UniqueViews", stringFormat: "{0:N0}");
			viewsLayout.Children.Add(viewsLabel);
			viewsGrid.Children.Add(viewsLayout);
			contentLayout.Children.Add(viewsGrid);

			var descriptionLabel = new Label { Padding = GetResource<Thickness>("PaddingHorizontalMargins") };
			descriptionLabel.SetBinding(Label.TextProperty, "BeautyTip.Description");
			contentLayout.Children.Add(descriptionLabel);

			var mediaImage = new CustomImage { Aspect = Aspect.AspectFit };
			mediaImage.SetBinding(CachedImage.SourceProperty, "BeautyTip.MediaURL");
			contentLayout.Children.Add(mediaImage);

			var stepsLayout = new StackLayout { Padding = GetResource<Thickness>("PaddingHorizontalMargins") };
			stepsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "BeautyTip.BeautyTipSteps");
			BindableLayout.SetItemTemplate(stepsLayout, new DataTemplate(CreateBeautyTipStepView));
			contentLayout.Children.Add(stepsLayout);

			var productsLayout = new StackLayout { Padding = GetResource<Thickness>("PaddingHorizontalMargins") };
			productsLayout.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("BeautyTipProducts", converter: GetResource<IValueConverter>("CountToBoolConverter")));
			var productsTitleLabel = new Label
			{
				Style = GetResource<Style>("SubTitleLabelStyle"),
				Text = (string)new TranslateExtension { Text = "Products" }.ProvideValue(null)
			};
			productsLayout.Children.Add(productsTitleLabel);
			productsLayout.Children.Add(new BoxView { Style = GetResource<Style>("BoxViewSeparatorStyle") });
			var productsListLayout = new StackLayout();
			productsListLayout.SetBinding(BindableLayout.ItemsSourceProperty, "BeautyTipProducts");
			BindableLayout.SetItemTemplate(productsListLayout, new DataTemplate(() => new ProductTileTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate()));
			productsLayout.Children.Add(productsListLayout);
			contentLayout.Children.Add(productsLayout);

			scrollView.Content = contentLayout;
			rootGrid.Children.Add(scrollView);

			// Bottom bar
			var bottomLayout = new StackLayout { Spacing = 0 };
			Grid.SetRow(bottomLayout, 1);
			bottomLayout.Children.Add(new BoxView { Style = GetResource<Style>("BoxViewSeparatorStyle") });

			var buttonsGrid = new Grid { ColumnSpacing = 0 };
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			buttonLike = new Button { StyleId = "buttonLike" };
			buttonLike.SetBinding(Button.TextProperty, "BeautyTip.TotalLikes", stringFormat: "{0:N0}");
			buttonLike.SetBinding(Button.CommandProperty, "CommandLikeTapped");
			Grid.SetColumn(buttonLike, 0);
			buttonLike.Style = GetResource<Style>("ImageTextButtonStyle");
			buttonLike.FontSize = GetResource<double>("LargeSize");
			buttonLike.FontAttributes = FontAttributes.Bold;
			var likedTrigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("BeautyTip.IsLikedByUser"),
				Value = "True"
			};
			likedTrigger.Setters.Add(new Setter
			{
				Property = Button.TextColorProperty,
				Value = GetResource<object>("Accent")
			});
			buttonLike.Triggers.Add(likedTrigger);
			var likeIcon = new FontImageSource { Glyph = "\uDB80\uDED1" };
			likeIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
			likeIcon.SetDynamicResource(FontImageSource.SizeProperty, "BigSize");
			likeIcon.SetBinding(FontImageSource.ColorProperty, new Binding("TextColor", source: buttonLike));
			buttonLike.ImageSource = likeIcon;
			buttonsGrid.Children.Add(buttonLike);

			var buttonsSeparator = new BoxView { WidthRequest = 1 };
			buttonsSeparator.SetDynamicResource(BoxView.ColorProperty, "LabelColor");
			Grid.SetColumn(buttonsSeparator, 1);
			buttonsGrid.Children.Add(buttonsSeparator);

			var buttonComment = new Button();
			buttonComment.SetBinding(Button.TextProperty, "BeautyTip.TotalComments", stringFormat: "{0:N0}");
			buttonComment.SetBinding(Button.CommandProperty, "CommandCommentTapped");
			Grid.SetColumn(buttonComment, 2);
			buttonComment.Style = GetResource<Style>("ImageTextButtonStyle");
			buttonComment.FontSize = GetResource<double>("LargeSize");
			buttonComment.FontAttributes = FontAttributes.Bold;
			var commentIcon = new FontImageSource { Glyph = "\uDB80\uDD7A" };
			commentIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialFontFamily");
			commentIcon.SetDynamicResource(FontImageSource.SizeProperty, "BigSize");
			commentIcon.Color = GetResource<Color>("White");
			buttonComment.ImageSource = commentIcon;
			buttonsGrid.Children.Add(buttonComment);

			bottomLayout.Children.Add(buttonsGrid);
			rootGrid.Children.Add(bottomLayout);

			Content = rootGrid;
		}
	}
}
