using Acr.UserDialogs;
using JalteTo.Mobile.Core;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Database;
using JalteTo.Mobile.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        /// <summary>
        /// Builds one notification row from the App's own Resources. Accent, InverseBoolConverter,
        /// TextRemoveLineBreakConverter and NotificationDateTimeOffsetTimeConverter must be defined
        /// there, or the lookups and casts throw.
        /// </summary>
        private DataTemplate CreateNotificationTemplate()
        {
            return new DataTemplate(() =>
            {
                // The transparent frame lets the list background show through, and the 20-unit
                // bottom margin spaces the rows apart.
                var frame = new Frame
                {
                    CornerRadius = 20f,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(5),
                    Margin = new Thickness(0, 0, 0, 20)
                };

                var tapGesture = new TapGestureRecognizer();
                // The command comes from the nearest ContentPageBase's BindingContext and receives
                // the row's own item. That page view model must expose
                // CommandNotificationSelected, or taps do nothing.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CommandNotificationSelected",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPageBase))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var grid = new Grid();
                // The fixed 12-unit column matches the 12 by 12 unread marker placed in it.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Marker for unread notifications
                var unreadMarker = new Ellipse
                {
                    HeightRequest = 12,
                    WidthRequest = 12,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Fill = new SolidColorBrush((Color)Resources["Accent"])
                };
                // InverseBoolConverter turns IsRead around, so the dot shows only for unread
                // items.
                unreadMarker.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsRead", converter: (IValueConverter)Resources["InverseBoolConverter"]));
                grid.Children.Add(unreadMarker);

                var textStack = new StackLayout { Spacing = 0 };
                Grid.SetColumn(textStack, 2);

                var headerGrid = new Grid();
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                textStack.Children.Add(headerGrid);

                var senderLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                senderLabel.SetBinding(Label.TextProperty, new Binding("Sender_FullName"));
                senderLabel.SetDynamicResource(Label.FontSizeProperty, "LargeSize");
                textStack.Children.Add(senderLabel);

                var subjectLabel = new Label { FontAttributes = FontAttributes.Bold };
                subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));
                textStack.Children.Add(subjectLabel);

                var contentLabel = new Label
                {
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Content passes through TextRemoveLineBreakConverter before it is shown. MaxLines
                // 2 with tail truncation caps the preview at two lines.
                contentLabel.SetBinding(Label.TextProperty,
                    new Binding("Content", converter: (IValueConverter)Resources["TextRemoveLineBreakConverter"]));
                textStack.Children.Add(contentLabel);

                grid.Children.Add(textStack);

                var timeLabel = new Label
                {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 3 is Auto, so the time keeps its width and the star column 2 narrows to
                // make room.
                Grid.SetColumn(timeLabel, 3);
                timeLabel.SetBinding(Label.TextProperty,
                    new Binding("NotificationDateTime", converter: (IValueConverter)Resources["NotificationDateTimeOffsetTimeConverter"]));
                grid.Children.Add(timeLabel);

                frame.Content = grid;

                return frame;
            });
        }
    }
}
