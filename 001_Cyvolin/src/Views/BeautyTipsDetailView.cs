using JalteTo.Mobile.Core.Base;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeautyTipsDetailView : ContentPageBase
    {
        /// <summary>
        /// Code-behind for the beauty tip detail page; layout lives in XAML.
        /// </summary>
        public BeautyTipsDetailView()
        {
            // Builds the XAML-declared controls; they are null before this call.
            InitializeComponent();
        }
    }
}
