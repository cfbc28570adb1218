using JalteTo.Mobile.Core.Base;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeautyTipsDetailView : ContentPageBase
    {
        /// <summary>
        /// Beauty tip detail page; its layout is built in code by InitializeComponent.
        /// </summary>
        public BeautyTipsDetailView()
        {
            // Builds the page's controls in code; they are null before this call.
            InitializeComponent();
        }
    }
}
