using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Behaviors
{
    /// <summary>
    /// Colours the words of a label that contain SearchText (ignoring case) and makes them
    /// tappable: a tap runs Command with the tapped word.
    /// </summary>
    public class PatternTappedBehavior : Behavior<Label>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PatternTappedBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color HashtagColor { get; set; } = Color.Default;

        public string SearchText { get; set; }

        Label label;
        bool updating;

        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);
            label = bindable;
            label.PropertyChanged += Label_PropertyChanged;
            Update();
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            label.PropertyChanged -= Label_PropertyChanged;
            label = null;
            base.OnDetachingFrom(bindable);
        }

        void Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName || e.PropertyName == Label.FormattedTextProperty.PropertyName)
                Update();
        }

        /// <summary>
        /// Splits the label's text into spans, the matching words in their own tappable spans.
        /// A bound FormattedText is refilled in place, so its binding stays.
        /// </summary>
        void Update()
        {
            if (updating || label == null || string.IsNullOrEmpty(SearchText))
                return;

            var text = label.FormattedText?.ToString() ?? label.Text;
            if (text == null)
                return;

            try
            {
                updating = true;
                var formatted = label.FormattedText ?? new FormattedString();
                formatted.Spans.Clear();
                foreach (var part in Regex.Split(text, @"(\s+)"))
                {
                    if (part.Length == 0)
                        continue;
                    var span = new Span { Text = part };
                    if (part.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var word = part;
                        span.TextColor = HashtagColor;
                        span.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() =>
                            {
                                if (Command?.CanExecute(word) == true)
                                    Command.Execute(word);
                            })
                        });
                    }
                    formatted.Spans.Add(span);
                }
                if (label.FormattedText == null)
                    label.FormattedText = formatted;
            }
            finally
            {
                updating = false;
            }
        }
    }
}
