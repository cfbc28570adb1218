/*
 * Code-behind for a BaseShell-derived shell whose content is loaded from XAML markup.
 */
using Cyvolin.ViewModels;
using Cyvolin.Views;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
	public partial class AppShellView : BaseShell
    {
		public AppShellView()
		{
			// Loads the XAML-defined shell content into this instance.
			InitializeComponent();
		}
	}
}
