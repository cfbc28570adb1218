using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{    
    public partial class ProfileView : ContentPageBase
    {
        
    }
}
