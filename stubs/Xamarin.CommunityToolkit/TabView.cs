// Stands in for Xamarin.CommunityToolkit's TabView and TabViewItem (package Xamarin.CommunityToolkit,
// not served): a strip of tab headers (one button per TabViewItem, its Text) over the content of the
// selected item; tapping a header selects its item. The selected header takes TextColorSelected and
// the TabIndicatorColor edge, the others TextColor.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class TabView : ContentView
    {
        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default, propertyChanged: (b, o, n) => ((TabView)b).Update());

        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ContentView selectedContent = new ContentView();
        TabViewItem selectedItem;

        public TabView()
        {
            TabItems.CollectionChanged += OnTabItemsChanged;
            var grid = new Grid { RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } } };
            Grid.SetRow(selectedContent, 1);
            grid.Children.Add(headers);
            grid.Children.Add(selectedContent);
            Content = grid;
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();

        public Color TabIndicatorColor { get => (Color)GetValue(TabIndicatorColorProperty); set => SetValue(TabIndicatorColorProperty, value); }

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            headers.Children.Clear();
            foreach (var item in TabItems)
            {
                var header = new Button { BackgroundColor = Color.Transparent, BorderWidth = 0 };
                header.SetBinding(Button.TextProperty, new Binding(nameof(TabViewItem.Text), source: item));
                header.Clicked += (s, a) => Select(item);
                headers.Children.Add(header);
            }
            Select(TabItems.Contains(selectedItem) ? selectedItem : TabItems.FirstOrDefault());
        }

        void Select(TabViewItem item)
        {
            if (selectedItem != null)
                selectedItem.IsSelected = false;
            selectedItem = item;
            if (item != null)
                item.IsSelected = true;
            selectedContent.Content = item;
            Update();
        }

        internal void Update()
        {
            for (int i = 0; i < headers.Children.Count && i < TabItems.Count; i++)
            {
                var header = (Button)headers.Children[i];
                var item = TabItems[i];
                header.TextColor = item.IsSelected ? item.TextColorSelected : item.TextColor;
                header.FontAttributes = item.FontAttributes;
                header.BorderColor = TabIndicatorColor;
                header.BorderWidth = item.IsSelected ? 2 : 0;
            }
        }
    }

    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None, propertyChanged: OnLookChanged);

        bool isSelected;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }

        public bool IsSelected
        {
            get => isSelected;
            internal set { isSelected = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The TabView is reached only through the selected item, whose parents are the content
        /// view, the grid and then the TabView. A look change on any other item leaves its header
        /// unstyled until the next Update. The toolkit's TabView restyles that tab at once.
        /// </summary>
        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((bindable as Element)?.Parent?.Parent?.Parent as TabView)?.Update();
    }
}
