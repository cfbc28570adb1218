using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{    
    [XamlCompilation(options: XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentPageBase
    {
        
    }
}
