/*
 * Code-behind for a compiled-XAML page based on ContentPageBase, whose constructor only loads the
 * markup-defined controls.
 */
namespace Cyvolin.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class UserPointQueryView : global::JalteTo.Mobile.Core.Base.ContentPageBase {
        
        public UserPointQueryView() {
            // Generated from the XAML; named controls stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
