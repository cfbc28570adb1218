using System.Windows.Input;
using Xamarin.Forms;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// A table row that shows Text and runs CommandTapped when tapped (a CustomViewCell without
    /// label, value or prompt).
    /// </summary>
    public class CustomButtonCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
                    BindableProperty.Create(
                        propertyName: nameof(Text),
                        returnType: typeof(string),
                        declaringType: typeof(CustomButtonCell),
                        defaultValue: default(string));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public static readonly BindableProperty CommandTappedProperty =
                    BindableProperty.Create(
                        propertyName: nameof(CommandTapped),
                        returnType: typeof(ICommand),
                        declaringType: typeof(CustomButtonCell),
                        defaultValue: default(ICommand));

        public ICommand CommandTapped { get { return (ICommand)GetValue(CommandTappedProperty); } set { SetValue(CommandTappedProperty, value); } }

        public CustomButtonCell()
        {
            // Thickness(15, 10) gives 15 left and right and 10 top and bottom.
            var label = new Label { VerticalOptions = LayoutOptions.Center, Padding = new Thickness(15, 10) };
            // The label binds to the cell itself, not to its BindingContext, so whatever Text is
            // set or bound to on the cell is what the row shows.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            View = label;

            Tapped += (sender, e) =>
            {
                // The command gets no parameter. With no command set, a tap does nothing.
                if (CommandTapped != null && CommandTapped.CanExecute(null))
                    CommandTapped.Execute(null);
            };
        }
    }
}
