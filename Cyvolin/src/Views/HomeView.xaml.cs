/*
 * Sets up the home page: once the XAML is loaded, it hides the iOS-specific event,
 * featured-product and promo sections, then gives the two carousels and the notifications stack
 * their item templates.
 */
using Acr.UserDialogs;
using JalteTo.Mobile.Core.Base;
using Cyvolin.Models;
using Cyvolin.Services;
using Cyvolin.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPageBase
    {
        #region Constructor

        public HomeView()
        {
            InitializeComponent();
            
            // Must follow InitializeComponent, because the named controls it hides only exist
            // after the XAML is loaded.
            SetupControlsForDevice();

            // The featured-product card is the app's; the promo card and the notification row are
            // this page's own templates (HomeView.PromoTemplate, HomeView.NotificationTemplate).
            carouselFeaturedProducts.ItemTemplate = (Application.Current as BaseApp)?.AppFeaturedTemplate();
            // Each time the template is instantiated, a new loader is built with this page as its
            // root.
            carouselPromos.ItemTemplate = new DataTemplate(() => new PromoCardTemplateLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate());
            BindableLayout.SetItemTemplate(stackNotifications, new DataTemplate(LoadNotificationTemplate));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hides each iOS stack and its indicator on every platform.
        /// </summary>
        void SetupControlsForDevice()
        {
            // Event
            stkEvent_iOS.IsVisible = false;
            indicatorViewEvents_iOS.IsVisible = false;

            // Feature Product

            stkFeatureProducts_iOS.IsVisible = false;
            indicatorView_iOS.IsVisible = false;

            // PromoImages
            stkPromos_iOS.IsVisible = false;
            indicatorViewPromo_iOS.IsVisible = false;
        }
        #endregion
    }
}
