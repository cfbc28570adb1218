// Stands in for Xamarin.CommunityToolkit's AvatarView (package Xamarin.CommunityToolkit, not served):
// a round badge of Size that shows the picture in Source, or the Text (initials) in TextColor on
// Color when there is no picture, inside a BorderColor edge.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class AvatarView : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(AvatarView), null, propertyChanged: OnChanged);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AvatarView), null, propertyChanged: OnChanged);
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(double), typeof(AvatarView), 40d, propertyChanged: OnChanged);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(AvatarView), Color.Default, propertyChanged: OnChanged);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(AvatarView), Color.Default, propertyChanged: OnChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AvatarView), Color.Default, propertyChanged: OnChanged);

        readonly Frame frame = new Frame { Padding = 0, HasShadow = false, IsClippedToBounds = true };
        readonly Image image = new Image { Aspect = Aspect.AspectFill };
        readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public AvatarView()
        {
            frame.Content = new Grid { Children = { label, image } };
            Content = frame;
            Update();
        }

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        static void OnChanged(BindableObject bindable, object oldValue, object newValue) => ((AvatarView)bindable).Update();

        void Update()
        {
            // A non-empty Source hides the initials here even when the picture never loads,
            // whereas the toolkit's AvatarView goes on showing Text when its picture fails to
            // load.
            bool hasPicture = Source != null && !Source.IsEmpty;
            image.Source = Source;
            image.IsVisible = hasPicture;
            label.Text = Text;
            label.IsVisible = !hasPicture;
            label.TextColor = TextColor;
            frame.BackgroundColor = Color;
            frame.BorderColor = BorderColor;
            frame.WidthRequest = frame.HeightRequest = Size;
            frame.CornerRadius = (float)(Size / 2);
        }
    }
}
