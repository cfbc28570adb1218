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

        Label _label;
        /// <summary>
        /// Stops Update from running again when its own changes to the spans raise FormattedText
        /// notifications on the label.
        /// </summary>
        bool _updating;

        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);
            _label = bindable;
            _label.PropertyChanged += Label_PropertyChanged;
            Update();
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            _label.PropertyChanged -= Label_PropertyChanged;
            _label = null;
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
            // An empty SearchText disables the behaviour, since every word would contain it.
            if (_updating || _label == null || string.IsNullOrEmpty(SearchText))
                return;

            // FormattedText is read before Text. Its ToString joins the span texts, so a refresh
            // reads back the previous output unchanged.
            var text = _label.FormattedText?.ToString() ?? _label.Text;
            if (text == null)
                return;

            try
            {
                _updating = true;
                var formatted = _label.FormattedText ?? new FormattedString();
                formatted.Spans.Clear();
                // The capturing group keeps whitespace runs as parts of their own, so spacing and
                // line breaks survive. For example, "hi #tag" splits into "hi", " " and "#tag".
                foreach (var part in Regex.Split(text, @"(\s+)"))
                {
                    // Split yields an empty part when the text starts or ends with whitespace.
                    if (part.Length == 0)
                        continue;
                    var span = new Span { Text = part };
                    if (part.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // The tapped word includes any punctuation attached to it, for example
                        // "#tag,".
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
                if (_label.FormattedText == null)
                    _label.FormattedText = formatted;
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
