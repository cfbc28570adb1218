using System.Windows.Input;
using Xamarin.Forms;

namespace JalteTo.Mobile.Controls
{
    /// <summary>
    /// A switch that runs CommandSwitched, with the new IsToggled value, each time it is toggled.
    /// </summary>
    public class CustomSwitch : Switch
    {
        public static readonly BindableProperty CommandSwitchedProperty =
                    BindableProperty.Create(
                        propertyName: nameof(CommandSwitched),
                        returnType: typeof(ICommand),
                        declaringType: typeof(CustomSwitch),
                        defaultValue: default(ICommand));

        public ICommand CommandSwitched { get { return (ICommand)GetValue(CommandSwitchedProperty); } set { SetValue(CommandSwitchedProperty, value); } }

        public CustomSwitch()
        {
            // Toggled fires on every change of IsToggled, including one made in code or through a
            // binding, so the command runs then too.
            Toggled += (sender, e) =>
            {
                if (CommandSwitched != null && CommandSwitched.CanExecute(e.Value))
                    CommandSwitched.Execute(e.Value);
            };
        }
    }
}
