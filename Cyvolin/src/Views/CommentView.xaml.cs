/*
 * Code-behind for a Xamarin.Forms page, deriving from ContentPageBase, whose XAML layout is
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentView : ContentPageBase
    {
        public CommentView()
        {
            // Builds the XAML-declared controls; anything touching named elements must run after
            // this call.
            InitializeComponent(); 
        }
    }
}
