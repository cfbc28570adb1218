using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : BaseApp
	{
		public App ()
		{
			// Loads App.xaml resources; templates and size keys are missing until this runs.
			InitializeComponent();
		}
	}
}
