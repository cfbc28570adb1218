// An example of the controls library on its own, run by the Phone host:
//   dotnet run --project examples/ControlsExample
using JalteTo.Mobile.Controls.Converters;
using Xamarin.Forms;

namespace ControlsExample
{
    /// <summary>The example app: the app-level resources the controls' XAML names, and one page.</summary>
    public class App : Application
    {
        public App()
        {
            Resources["PaddingEntry"] = new Thickness(10);
            Resources["InverseBoolConverter"] = new InverseBoolConverter();
            Resources["PrimaryColorDark"] = Color.DarkBlue;
            MainPage = new ControlsPage();
        }
    }

    public static class Program
    {
        public static int Main(string[] args) => Phone.Program.Run(args, () => new App());
    }
}
