using JalteTo.Mobile.Core.AppData;
using JalteTo.Mobile.Core.Enum;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Utilities;
using Microsoft.AppCenter.Analytics;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoView : JalteTo.Mobile.Core.Base.ContentPageBase
    {
        #region Constructors

        PromoViewModel _vm; 

        public PromoView()
        {
            InitializeComponent();
            _vm = BindingContext as PromoViewModel;

            if (!InternetUtilities.CheckInternetConnection() && !ApplicationData.IsTestModeActive)
            {
                PageService.PopModalAndShowInternetNotConnected();
                return;
            }

        }
        #endregion

        /// <summary>
        /// It's called before the page change 
        /// </summary>
        /// <param name="sender"></param>
        void OnChangingPage(object sender)
        {
            var currentPageViewModel = (sender as PromoViewModel);
            if (currentPageViewModel.PageChangingCancelValue.IsCancelPageChanging)
            {
                currentPageViewModel.PageChangingCancelValue.IsCancelPageChanging = false;

                if (currentPageViewModel.PageChangingCancelValue.IsErrorDueUpdateData)
                {
                    PageService.PopActualAndUpdateDataAndCurrentViewModel();
                    currentPageViewModel.PageChangingCancelValue.IsErrorDueUpdateData = false;
                }
            }
        }

        private void ToolbarSearch_Clicked(object sender, System.EventArgs e)
        {
            _vm.CommandShowSearchChanged.Execute(null);
        }

        private void ToolbarClose_Clicked(object sender, System.EventArgs e)
        {
            PageService.PopModalView();
        }

        void OpenItem(int? value)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
            {
                NavigationData nav = new NavigationData();
                nav.AddValue(value);
                await PageService.PushModalView(ViewNames.ProductDetail, navigationData: nav);
            });
        }
    }
}
