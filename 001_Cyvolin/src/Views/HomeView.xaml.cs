using Acr.UserDialogs;
using JalteTo.Mobile.Core.Base;
using Cyvolin.Base;
using Cyvolin.Data;
using Cyvolin.DataServices.Rest;
using Cyvolin.DataServices.Rest.Models;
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
        #region Data Members
        /// <summary>
        /// Holds the sample events built in the constructor; nothing shown here binds it to a view,
        /// so changing it alone does not alter what the page displays.
        /// </summary>
        ObservableCollection<EventPost> _eventSource;

        #endregion

        #region Constructor

        public HomeView()
        {
            // Must run first: the named controls used by SetupControlsForDevice are only created
            // by InitializeComponent, and touching them earlier would throw a null reference.
            InitializeComponent();
            
            SetupControlsForDevice();



            // Two fixed sample posts with identifiers "1" and "2"; both share the same event
            // period.
            var eventSource = new List<EventPost>
                {
                    new EventPost
                    {
                        EventId = "1",
                        EventName="Flash Sale February",
                        BusinessName ="Robina Gold Coast",
                        BusinessImage="ic_device1.png",
                        EventPeriod ="from Friday 06 Nov 2020 to Sunday 08 Nov 2020",
                        FeaturedImage= "img_event_logo1.png"
                    },

                    new EventPost
                    {
                        EventId = "2",
                        EventName="Bull Market Monday",
                        BusinessName ="Main Street",
                        BusinessImage="ic_device2.png",
                        EventPeriod ="from Friday 06 Nov 2020 to Sunday 08 Nov 2020",
                        FeaturedImage= "img_event_logo2.png"
                    },
                 };

            // Copied into an ObservableCollection so later adds or removes raise change
            // notifications for any bound carousel.
            _eventSource = new ObservableCollection<EventPost>(eventSource);

            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hides every "_iOS" carousel section and its page indicator unconditionally; the platform
        /// is never checked, so these stay hidden on all devices.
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
