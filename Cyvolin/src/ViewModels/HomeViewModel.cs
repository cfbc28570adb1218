/*
 * Runs the home screen. It fetches events, featured products, promos, the newest notifications and
 * the point balance through injected services, keeps the fetched lists as a cache and exposes them
 * as bindable collections. OnViewAppearing copies profile fields from settings and calls LoadData,
 * which decides whether the cache is older than an hour and then starts five separate async-void
 * loaders. Each of the three carousels has a one-shot timer that moves its Current item forward on
 * the main thread and then re-arms itself. Loaders stop their timer before loading and restart it
 * afterwards, and OnViewDisappearing stops all three.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// Every public property setter raises OnPropertyChanged so the bound view updates. The three
    /// collection setters also recompute their loop flags.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        #region Fields

        #region General

        /// <summary>
        /// Profile values are copied from App.SettingsService on each OnViewAppearing; no service
        /// call fills them.
        /// </summary>
        private string _nickname;
        private string _initials;
        private string _profilePictureURL;

        #endregion

        #region Balance

        /// <summary>
        /// Balance on the points card. InitializeAsync may add to it, and LoadData_PointBalance
        /// replaces it with the fetched value when the service returns one.
        /// </summary>
        private decimal _pointBalance;

        #endregion

        #region FeaturedProduct

        /// <summary>
        /// Each carousel keeps the same five values: the collection the view shows, a one-shot
        /// timer, the item now shown, whether there are two or more items, and the item used when
        /// there is exactly one.
        /// </summary>
        private ObservableCollection<FeaturedProduct> _featuredProducts;
        /// <summary>
        /// Null while the rotation is stopped. Start disposes any previous instance before creating
        /// a new one, so this section has at most one live timer.
        /// </summary>
        private Timer _timerFeaturedProduct;
        private FeaturedProduct _currentFeaturedProduct;
        private bool _isFeaturedProductsLoop;
        private FeaturedProduct _singleFeaturedProduct;

        #endregion

        #region Promo

        private ObservableCollection<Promo> _promos;
        private Timer _timerPromo;
        private Promo _currentPromo;
        private bool _isPromoLoop;
        private Promo _singlePromo;

        #endregion

        #region Event

        private ObservableCollection<Event> _events;
        private Timer _timerEvent;
        private Event _currentEvent;
        private bool _isEventsLoop;
        private Event _singleEvent;

        #endregion

        #region Refreshing

        /// <summary>
        /// Each loader sets and clears its own busy flag around its own request. IsRefreshingData
        /// drives the pull-to-refresh indicator.
        /// </summary>
        private bool _isRefreshingData;
        private bool _isLoadingEvents;
        private bool _isLoadingFeaturedProducts;
        private bool _isLoadingPromos;
        private bool _isLoadingNotifications;
        /// <summary>
        /// Null until the first notification load returns a list, because the constructor does not
        /// create it.
        /// </summary>
        private ObservableCollection<FSMNotification_Mobile> _notifications;
        /// <summary>
        /// Badge text for unread notifications. An empty string means no count is shown.
        /// </summary>
        private string _displayNotificationCount;

        #endregion

        #region Services

        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        private readonly IFeaturedProductService FeaturedProductService;
        private readonly IEventService EventService;
        private readonly IUserPointService UserPointService;
        private readonly IFSMNotificationService FSMNotificationService;
        private readonly IPromoService PromoService;

        #endregion

        #endregion

        #region Properties

        #region General

        public string Nickname
        {
            get { return _nickname; }
            set
            {
                _nickname = value;
                OnPropertyChanged(nameof(Nickname));
            }
        }
        public string Initials
        {
            get { return _initials; }
            set
            {
                _initials = value;
                OnPropertyChanged(nameof(Initials));
            }
        }
        public string ProfilePictureURL
        {
            get { return _profilePictureURL; }
            set
            {
                _profilePictureURL = value;
                OnPropertyChanged(nameof(ProfilePictureURL));
            }
        }

        #endregion

        #region Balance

        public decimal PointBalance
        {
            get { return _pointBalance; }
            set
            {
                _pointBalance = value;
                OnPropertyChanged(nameof(PointBalance));
            }
        }

        #endregion

        #region FeaturedProducts

        /// <summary>
        /// Holds the last list returned by the featured product service. It is kept between
        /// appearances, so a non-forced LoadData can redisplay it without a request;
        /// FeaturedProducts holds the filtered, shuffled copy that the view binds to.
        /// </summary>
        public List<FeaturedProduct> LiveFeaturedProducts { get; set; }
        public ObservableCollection<FeaturedProduct> FeaturedProducts
        {
            get { return _featuredProducts; }
            set
            {
                _featuredProducts = value;
                OnPropertyChanged(nameof(FeaturedProducts));
                // The loop is on only for two or more items. For example, null or 0 items gives
                // false, 1 gives false and 3 gives true; the one-item case is shown through
                // SingleFeaturedProduct instead.
                IsFeaturedProductsLoop = value != null && value.Count > 1;
            }
        }
        /// <summary>
        /// Set by LoadData_FeaturedProducts when the filtered list has exactly one item; it keeps
        /// its previous value for other counts.
        /// </summary>
        public FeaturedProduct SingleFeaturedProduct
        {
            get { return _singleFeaturedProduct; }
            set
            {
                _singleFeaturedProduct = value;
                OnPropertyChanged(nameof(SingleFeaturedProduct));
            }
        }
        /// <summary>
        /// The item the carousel shows now. Within this class only DisplayNextFeaturedProduct
        /// writes it, so automatic rotation starts only after it has been set through this public
        /// setter.
        /// </summary>
        public FeaturedProduct CurrentFeaturedProduct
        {
            get { return _currentFeaturedProduct; }
            set
            {
                _currentFeaturedProduct = value;
                OnPropertyChanged(nameof(CurrentFeaturedProduct));
            }
        }

        #endregion

        #region Promos

        /// <summary>
        /// Last promo list fetched. Unlike featured products, it is shuffled before display but not
        /// filtered by date.
        /// </summary>
        public List<Promo> LivePromos { get; set; }
        public ObservableCollection<Promo> Promos
        {
            get { return _promos; }
            set
            {
                _promos = value;
                OnPropertyChanged(nameof(Promos));
                // Same rule as featured products: true only when there are two or more promos.
                IsPromosLoop = value != null && value.Count > 1;
            }
        }
        public Promo SinglePromo
        {
            get { return _singlePromo; }
            set
            {
                _singlePromo = value;
                OnPropertyChanged(nameof(SinglePromo));
            }
        }
        public Promo CurrentPromo
        {
            get { return _currentPromo; }
            set
            {
                _currentPromo = value;
                OnPropertyChanged(nameof(CurrentPromo));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Last event list fetched. It is shown in the order returned, with no date filter and no
        /// shuffle.
        /// </summary>
        public List<Event> LiveEvents { get; set; }
        public ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged(nameof(Events));
                // Recomputed on each assignment, so replacing Events with an empty collection
                // during a reload turns the loop off until the rebuilt list arrives.
                IsEventsLoop = value != null && value.Count > 1;
            }
        }
        public Event SingleEvent
        {
            get { return _singleEvent; }
            set
            {
                _singleEvent = value;
                OnPropertyChanged(nameof(SingleEvent));
            }
        }
        /// <summary>
        /// Like the other Current properties, this is only advanced by the rotation callback after
        /// it has first been set from outside.
        /// </summary>
        public Event CurrentEvent
        {
            get { return _currentEvent; }
            set
            {
                _currentEvent = value;
                OnPropertyChanged(nameof(CurrentEvent));
            }
        }
        public bool IsEventsLoop
        {
            get { return _isEventsLoop; }
            set
            {
                _isEventsLoop = value;
                OnPropertyChanged(nameof(IsEventsLoop));
            }
        }

        #endregion

        /// <summary>
        /// Backs the featured product carousel's looping. The FeaturedProducts setter writes it, so
        /// it is never set on its own in this class.
        /// </summary>
        public bool IsFeaturedProductsLoop
        {
            get { return _isFeaturedProductsLoop; }
            set
            {
                _isFeaturedProductsLoop = value;
                OnPropertyChanged(nameof(IsFeaturedProductsLoop));
            }
        }
        public bool IsPromosLoop
        {
            get { return _isPromoLoop; }
            set
            {
                _isPromoLoop = value;
                OnPropertyChanged(nameof(IsPromosLoop));
            }
        }

        /// <summary>
        /// Time of the last fetch that returned a list; null until the first such fetch. LoadData
        /// compares the event and featured product stamps against one hour, while the promo stamp
        /// is only recorded.
        /// </summary>
        public DateTimeOffset? LastRefresh_Events { get; set; }
        public DateTimeOffset? LastRefresh_FeaturedProducts { get; set; }
        public DateTimeOffset? LastRefresh_Promos { get; set; }

        #region Commands

        /// <summary>
        /// Each get builds a new Command. The typed version receives the tapped item from the view,
        /// while the Single variant uses the stored single item for the one-item layout.
        /// </summary>
        public ICommand CommandFeaturedProductTapped => new Command<FeaturedProduct>(param => OnFeaturedProductTapped(param));
        public ICommand CommandSingleFeaturedProductTapped => new Command(() => OnFeaturedProductTapped(SingleFeaturedProduct));
        /// <summary>
        /// Raised when the carousel position changes. Restarting the timer gives the newly shown
        /// item a full interval before the next automatic step.
        /// </summary>
        public ICommand CommandCurrentFeaturedProductChanged => new Command(() => OnCurrentFeaturedProductChanged());

        public ICommand CommandPromoTapped => new Command<Promo>(param => OnPromoTapped(param));
        public ICommand CommandSinglePromoTapped => new Command(() => OnPromoTapped(SinglePromo));
        public ICommand CommandCurrentPromoChanged => new Command(() => OnCurrentPromoChanged());

        public ICommand CommandEventTapped => new Command<Event>(param => OnEventTapped(param));
        public ICommand CommandSingleEventTapped => new Command(() => OnEventTapped(SingleEvent));
        public ICommand CommandCurrentEventChanged => new Command(() => OnCurrentEventChanged());

        public ICommand CommandProfilePictureTapped => new Command(() => OnProfilePictureTapped());
        public ICommand CommandScanPoints => new Command(() => OnScanPointsTapped());

        public ICommand CommandViewAllEvents => new Command(() => ViewAllEvents());
        public ICommand CommandViewAllFeaturedProducts => new Command(() => ViewAllFeaturedProducts());
        public ICommand CommandViewAllPromos => new Command(() => ViewAllPromos());
        public ICommand CommandViewAllNotifications => new Command(() => ViewAllNotifications());
        public ICommand CommandNotificationDetailTap => new Command<FSMNotification_Mobile>(param => OnNotificationTapped(param));
        public ICommand CommandBalanceTapped => new Command(() => OnBalanceTapped());
        /// <summary>
        /// Pull-to-refresh skips the staleness check and refetches all three lists, as well as the
        /// notifications and balance.
        /// </summary>
        public ICommand CommandPullToRefresh => new Command(() => LoadData(forceRefresh: true));

        #endregion

        #region InProgress

        /// <summary>
        /// LoadData clears this in its finally block, whatever the loaders are still doing.
        /// </summary>
        public bool IsRefreshingData
        {
            get { return _isRefreshingData; }
            set
            {
                _isRefreshingData = value;
                OnPropertyChanged(nameof(IsRefreshingData));
            }
        }
        public bool IsLoadingEvents
        {
            get { return _isLoadingEvents; }
            set
            {
                _isLoadingEvents = value;
                OnPropertyChanged(nameof(IsLoadingEvents));
            }
        }
        public bool IsLoadingFeaturedProducts
        {
            get { return _isLoadingFeaturedProducts; }
            set
            {
                _isLoadingFeaturedProducts = value;
                OnPropertyChanged(nameof(IsLoadingFeaturedProducts));
            }
        }
        public bool IsLoadingPromos
        {
            get { return _isLoadingPromos; }
            set
            {
                _isLoadingPromos = value;
                OnPropertyChanged(nameof(IsLoadingPromos));
            }
        }
        public bool IsLoadingNotifications
        {
            get { return _isLoadingNotifications; }
            set
            {
                _isLoadingNotifications = value;
                OnPropertyChanged(nameof(IsLoadingNotifications));
            }
        }

        #endregion

        /// <summary>
        /// Replaced as a whole by LoadData_Notifications instead of being edited in place.
        /// </summary>
        public ObservableCollection<FSMNotification_Mobile> Notifications
        {
            get { return _notifications; }
            set
            {
                _notifications = value;
                OnPropertyChanged(nameof(Notifications));
            }
        }
        /// <summary>
        /// Holds "", the number, or the number followed by "+"; LoadData_Notifications sets it.
        /// </summary>
        public string DisplayNotificationCount
        {
            get { return _displayNotificationCount; }
            set
            {
                _displayNotificationCount = value;
                OnPropertyChanged(nameof(DisplayNotificationCount));
            }
        }
        /// <summary>
        /// Read from settings on every get; this class raises no change notification for it.
        /// </summary>
        public bool IsGuestUser
        {
            get { return App.SettingsService.IsGuestUser; }
        }

        #endregion

        /// <summary>
        /// Delays in milliseconds before each carousel advances: 5 s for featured products, 4 s for
        /// promos and 7.3 s for events. Each timer is one-shot and is re-armed with the same value
        /// after it fires.
        /// </summary>
        int _featuredProductInterval = 5000;
        int _promoInterval = 4000;
        int _eventInterval = 7300;

        #region Constructor

        /// <summary>
        /// Only stores services and prepares empty collections; no data is requested until the view
        /// appears.
        /// </summary>
        public HomeViewModel(INavigationService navigationService,
                             IFeaturedProductService featuredProductService,
                             IEventService eventService,
                             IUserPointService userPointService,
                             IFSMNotificationService fSMNotificationService,
                             IPromoService promoService) : base(navigationService)
        {
            // Creating the empty collections through the property setters means the view never
            // binds to null and each loop flag starts as false.
            try
            {
                FeaturedProductService = featuredProductService;
                EventService = eventService;
                UserPointService = userPointService;
                FSMNotificationService = fSMNotificationService;
                PromoService = promoService;

                LiveFeaturedProducts = new List<FeaturedProduct>();
                FeaturedProducts = new ObservableCollection<FeaturedProduct>();

                LivePromos = new List<Promo>();
                Promos = new ObservableCollection<Promo>();

                LiveEvents = new List<Event>();
                Events = new ObservableCollection<Event>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Initialization

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // A decimal passed as navigation data is added to the balance. For example, a
                // balance of 120 and data of 30 shows 150 until the next balance fetch overwrites
                // PointBalance with the service value; any other data type leaves the balance
                // unchanged.
                if (navigationData is decimal addedPoints)
                {
                    PointBalance += addedPoints;
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so unlike the other handlers here,
                // the caller sees the failure.
                ExceptionHandler.LogException(ex);

                throw ex;
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                // Refreshed on every appearance, so changes to the stored settings show up each
                // time the page comes back.
                Nickname = App.SettingsService.Nickname;
                Initials = App.SettingsService.FullName.GetInitials(2);
                ProfilePictureURL = App.SettingsService.ImageURL;

                // Not forced, so LoadData decides from the age of the cache whether to refetch.
                LoadData(forceRefresh: false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Only the rotation timers are stopped; loaders that are still running keep their requests
        /// going.
        /// </summary>
        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();

                // Stopping the timers keeps their callbacks from changing carousel items while the
                // page is hidden; the loaders started on the next appearance restart them.
                StopFeaturedProductTimer();
                StopEventTimer();
                StopPromoTimer();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region LoadData

        /// <summary>
        /// Works out whether the cache must be refetched, then hands that decision to the three
        /// list loaders. Notifications and balance are fetched every time.
        /// </summary>
        private void LoadData(bool forceRefresh)
        {
            try
            {
                // A refresh is forced if either the event or the featured product cache was never
                // filled, is empty, or is more than one hour old. For example, with events fetched
                // at 10:00 and products at 10:30, an appearance at 11:05 finds events stale, so
                // all three lists are refetched; promos have no test of their own and follow this
                // decision.
                if (!forceRefresh)
                {
                    forceRefresh = (LastRefresh_Events == null ||
                                   DateTimeOffset.Now > LastRefresh_Events.Value.AddHours(1) ||
                                   LiveEvents == null || LiveEvents.Count == 0)
                                   ||
                                   (LastRefresh_FeaturedProducts == null ||
                                   DateTimeOffset.Now > LastRefresh_FeaturedProducts.Value.AddHours(1) ||
                                   LiveFeaturedProducts == null || LiveFeaturedProducts.Count == 0);
                }

                // Each loader is async void, so these calls return at the first await of each
                // loader and the five requests run at the same time; the order here only sets
                // which one starts first.
                LoadData_Events(forceRefresh);
                LoadData_FeaturedProducts(forceRefresh);
                LoadData_Promo(forceRefresh);
                LoadData_Notifications();
                LoadData_PointBalance();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Runs as soon as the loaders have started, not when they finish, so the
                // pull-to-refresh indicator clears while section indicators may still be shown.
                IsRefreshingData = false;
            }
        }

        #region Events

        /// <summary>
        /// Fetches events only when forced, then always rebuilds the bound list from the cache and
        /// restarts the rotation.
        /// </summary>
        async void LoadData_Events(bool forceRefresh)
        {
            try
            {
                // Stopped first so the rotation cannot step through Events while the list is being
                // replaced; the finally block starts it again whether the load succeeds or fails.
                StopEventTimer();
                IsLoadingEvents = true;

                if (forceRefresh)
                {
                    // Clearing the bound list before the request empties the carousel while
                    // loading. If the call throws, the catch skips the rebuild below and the
                    // section stays empty until the next load.
                    Events = new ObservableCollection<Event>();

                    List<Event> liveEvents = await EventService.GetItemsLiveAsync(0, true);
                    // A null result keeps the previous cache and its timestamp, so the rebuild
                    // below shows the last list that was returned.
                    if (liveEvents != null)
                    {
                        LiveEvents = liveEvents;
                        LastRefresh_Events = DateTimeOffset.Now;
                    }
                }

                if (LiveEvents != null)
                {
                    // Rebuilt from the cache on every call, forced or not, which creates a fresh
                    // collection and recomputes IsEventsLoop.
                    Events = new ObservableCollection<Event>(LiveEvents);

                    // Exactly one event feeds the single-item layout; SingleEvent is not cleared
                    // for other counts.
                    if (Events.Count == 1)
                        SingleEvent = Events[0];
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingEvents = false;
                // Restarted even when there is nothing to rotate, because the callback itself
                // returns early when Events has fewer than two items.
                StartEventTimer();
            }
        }
        #endregion

        #region FeaturedProducts

        /// <summary>
        /// Same flow as the event loader, plus a date filter and a shuffle applied on every call.
        /// </summary>
        async void LoadData_FeaturedProducts(bool forceRefresh)
        {
            try
            {
                StopFeaturedProductTimer();
                IsLoadingFeaturedProducts = true;

                if (forceRefresh)
                {
                    FeaturedProducts = new ObservableCollection<FeaturedProduct>();

                    List<FeaturedProduct> liveFeaturedProducts = await FeaturedProductService.GetItemsLiveAsync_Home();
                    if (liveFeaturedProducts != null)
                    {
                        LiveFeaturedProducts = liveFeaturedProducts;
                        LastRefresh_FeaturedProducts = DateTimeOffset.Now;
                    }
                }

                if (LiveFeaturedProducts != null)
                {
                    // Keeps only items whose start and end bounds include the current time, both
                    // ends inclusive. This is checked on every call, so items appear or expire
                    // without a refetch: a window of 09:00 to 18:00 shows at 12:00 and drops at
                    // 18:01. Sorting by a new Guid for each item gives a random order on every
                    // display.
                    List<FeaturedProduct> activeItems = LiveFeaturedProducts
                        .Where(x => x.StartDate <= DateTimeOffset.Now && DateTimeOffset.Now <= x.EndDate)
                        .OrderBy(x => Guid.NewGuid()).ToList();
                    FeaturedProducts = new ObservableCollection<FeaturedProduct>(activeItems);

                    // A single active item goes to the one-item layout, and the loop flag is
                    // already false for it.
                    if (FeaturedProducts.Count == 1)
                        SingleFeaturedProduct = FeaturedProducts[0];
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingFeaturedProducts = false;
                StartFeaturedProductTimer();
            }
        }

        #endregion

        #region Promo

        /// <summary>
        /// Promo loader with the same stop, fetch-if-forced, rebuild and restart steps as the other
        /// two.
        /// </summary>
        async void LoadData_Promo(bool forceRefresh)
        {
            try
            {
                StopPromoTimer();
                IsLoadingPromos = true;

                if (forceRefresh)
                {
                    Promos = new ObservableCollection<Promo>();

                    // Requested with isTop10 set; the result is cached as it comes back.
                    List<Promo> livePromos = await PromoService.GetItemsLiveAsync_List(isTop10: true);
                    if (livePromos != null)
                    {
                        LivePromos = livePromos;
                        LastRefresh_Promos = DateTimeOffset.Now;
                    }
                }

                if (LivePromos != null)
                {
                    // Gives a random order on each display, using a new Guid for each item as the
                    // sort key; every cached promo is kept.
                    List<Promo> activeItems = LivePromos
                        .OrderBy(x => Guid.NewGuid()).ToList();
                    Promos = new ObservableCollection<Promo>(activeItems);

                    if (Promos.Count == 1)
                        SinglePromo = Promos[0];
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingPromos = false;
                StartPromoTimer();
            }
        }

        #endregion

        #region Balance

        /// <summary>
        /// Runs on every LoadData, forced or not, and has no busy flag of its own.
        /// </summary>
        async void LoadData_PointBalance()
        {
            try
            {
                // A null result leaves the current balance as it is, including any points added in
                // InitializeAsync.
                UserPointBalance pointBalance = await UserPointService.GetBalance();
                if (pointBalance != null)
                    PointBalance = pointBalance.PointBalance;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Fetches the inbox preview and the unread count one after the other inside the same try,
        /// so a failure in the first call skips the count.
        /// </summary>
        async void LoadData_Notifications()
        {
            try
            {
                IsLoadingNotifications = true;
                // The badge is cleared before the requests, so it stays empty when the unread
                // count is zero or a call fails.
                DisplayNotificationCount = string.Empty;

                // Notifications is only replaced when a list comes back; a null result keeps the
                // previous items.
                List<FSMNotification_Mobile> notifications = await FSMNotificationService.GetInboxLiveAsync(0, 3);
                if (notifications != null)
                    Notifications = new ObservableCollection<FSMNotification_Mobile>(notifications);

                int unreadCount = await FSMNotificationService.GetUnreadCount();
                // Badge text follows this rule: 0 gives empty, 7 gives "7", 99 gives "99" and 150
                // gives "150+". Counts above 99 keep their digits and gain a plus sign.
                if (unreadCount > 0)
                {
                    if (unreadCount > 99)
                        DisplayNotificationCount = unreadCount.ToString() + "+";
                    else
                        DisplayNotificationCount = unreadCount.ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoadingNotifications = false;
            }
        }

        #endregion

        #endregion

        #region FeaturedProductLoop

        /// <summary>
        /// One-shot timer: it is due after the interval with Timeout.Infinite as its period, so it
        /// fires once and DisplayNextFeaturedProduct re-arms it. Disposing the old timer first
        /// means that calling Start again, as OnCurrentFeaturedProductChanged does, resets the
        /// countdown.
        /// </summary>
        public void StartFeaturedProductTimer()
        {
            try
            {
                if (_timerFeaturedProduct != null)
                    _timerFeaturedProduct.Dispose();

                _timerFeaturedProduct = new Timer(DisplayNextFeaturedProduct, null, _featuredProductInterval, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Disposes the timer and nulls the field. The null turns the re-arm step in
        /// DisplayNextFeaturedProduct into a no-op, so a stopped rotation stays stopped.
        /// </summary>
        public void StopFeaturedProductTimer()
        {
            try
            {
                if (_timerFeaturedProduct != null)
                    _timerFeaturedProduct.Dispose();

                _timerFeaturedProduct = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so the item change is sent to the main
        /// thread before any bound property is touched.
        /// </summary>
        void DisplayNextFeaturedProduct(object state)
        {
            try
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // With zero or one item there is nothing to rotate; the timer is still
                            // re-armed in the finally block below.
                            if (FeaturedProducts == null || FeaturedProducts.Count <= 1)
                                return;

                            // Advancing needs a starting item. Within this class
                            // CurrentFeaturedProduct is written only here, so it must first be set
                            // through its public setter.
                            if (CurrentFeaturedProduct != null)
                            {
                                int currentIndex = FeaturedProducts.IndexOf(CurrentFeaturedProduct);
                                // Wraps around at the end: with 4 items, index 3 moves to 0 and
                                // index 1 moves to 2. If the current item is no longer in the
                                // collection, IndexOf returns -1 and the next index becomes 0.
                                int nextIndex = currentIndex == FeaturedProducts.Count - 1 ? 0 : currentIndex + 1;
                                CurrentFeaturedProduct = FeaturedProducts[nextIndex];
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                    });
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Re-armed once the update is queued, not after it runs. The null check stops
                    // re-arming once StopFeaturedProductTimer has cleared the field.
                    _timerFeaturedProduct?.Change(_featuredProductInterval, Timeout.Infinite);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Ignored while another navigation is running, for a null item, or when ProductID is 0,
        /// which this code treats as having no linked product.
        /// </summary>
        async void OnFeaturedProductTapped(FeaturedProduct param)
        {
            if (IsBusy || param == null || param.ProductID == 0)
                return;

            try
            {
                IsBusy = true;

                // Opens the product page with the product ID as navigation data. The analytics
                // event is recorded only after navigation completes without throwing.
                await this.NavigateToAsync<ProductViewModel>(param.ProductID);
                Functions.Analytics_TrackEvent(EventName: "FeaturedProduct");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Bound to the carousel's position-changed command; the restart resets the 5 s countdown
        /// after each change.
        /// </summary>
        void OnCurrentFeaturedProductChanged()
        {
            try
            {
                StartFeaturedProductTimer();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region EventLoop

        /// <summary>
        /// Same one-shot scheme as the featured product timer, using the 7.3 s event interval.
        /// </summary>
        public void StartEventTimer()
        {
            try
            {
                if (_timerEvent != null)
                    _timerEvent.Dispose();

                _timerEvent = new Timer(DisplayNextEvent, null, _eventInterval, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Nulling the field is what stops DisplayNextEvent from re-arming the timer.
        /// </summary>
        public void StopEventTimer()
        {
            try
            {
                if (_timerEvent != null)
                    _timerEvent.Dispose();

                _timerEvent = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Event counterpart of DisplayNextFeaturedProduct. It needs CurrentEvent to be set from
        /// outside before it advances, and it wraps from the last event back to the first.
        /// </summary>
        void DisplayNextEvent(object state)
        {
            try
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Events == null || Events.Count <= 1)
                                return;

                            if (CurrentEvent != null)
                            {
                                // If the current event is not found, IndexOf returns -1 and the
                                // rotation restarts at index 0.
                                int currentIndex = Events.IndexOf(CurrentEvent);
                                int nextIndex = currentIndex == Events.Count - 1 ? 0 : currentIndex + 1;
                                CurrentEvent = Events[nextIndex];
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                    });
                }
                catch (Exception)
                {

                }
                finally
                {
                    _timerEvent?.Change(_eventInterval, Timeout.Infinite);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Unlike product taps, this passes the whole Event object to the detail page; an EventID
        /// of 0 is rejected.
        /// </summary>
        async void OnEventTapped(Event param)
        {
            if (IsBusy || param == null || param.EventID == 0)
                return;

            try
            {
                IsBusy = true;

                await this.NavigateToAsync<EventDetailViewModel>(param);
                Functions.Analytics_TrackEvent(EventName: "Event");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Restarting on each position change resets the 7.3 s countdown.
        /// </summary>
        void OnCurrentEventChanged()
        {
            try
            {
                StartEventTimer();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region PromoLoop

        /// <summary>
        /// One-shot 4 s promo timer, re-armed by DisplayNextPromo.
        /// </summary>
        public void StartPromoTimer()
        {
            try
            {
                if (_timerPromo != null)
                    _timerPromo.Dispose();

                _timerPromo = new Timer(DisplayNextPromo, null, _promoInterval, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Disposes and nulls the field, which also ends re-arming in DisplayNextPromo.
        /// </summary>
        public void StopPromoTimer()
        {
            try
            {
                if (_timerPromo != null)
                    _timerPromo.Dispose();

                _timerPromo = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Promo version of the rotation callback, with the same two-item minimum, wrap-around and
        /// fallback from -1 to index 0.
        /// </summary>
        void DisplayNextPromo(object state)
        {
            try
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Promos == null || Promos.Count <= 1)
                                return;

                            if (CurrentPromo != null)
                            {
                                int currentIndex = Promos.IndexOf(CurrentPromo);
                                int nextIndex = currentIndex == Promos.Count - 1 ? 0 : currentIndex + 1;
                                CurrentPromo = Promos[nextIndex];
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                    });
                }
                catch (Exception)
                {

                }
                finally
                {
                    _timerPromo?.Change(_promoInterval, Timeout.Infinite);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Promos open the product page for their ProductID, so a promo whose ProductID is 0 does
        /// nothing when tapped.
        /// </summary>
        async void OnPromoTapped(Promo param)
        {
            if (IsBusy || param == null || param.ProductID == 0)
                return;

            try
            {
                IsBusy = true;

                await this.NavigateToAsync<ProductViewModel>(param.ProductID);
                Functions.Analytics_TrackEvent(EventName: "Promo");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Restarting on each position change resets the 4 s countdown.
        /// </summary>
        void OnCurrentPromoChanged()
        {
            try
            {
                StartPromoTimer();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Tapped

        /// <summary>
        /// Guest users get a confirmation prompt that offers sign-up instead of the scanner. The
        /// early return still runs the finally block, so IsBusy is reset.
        /// </summary>
        async void OnScanPointsTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    bool result = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (result)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }

                // Check if the user has allowed acess to the camera
                var permissionResult = await Functions.CheckAndRequestCameraPermission();

                // The scanner opens only when camera permission ends up Granted; any other status
                // keeps the user on this page, and this code shows no message.
                if (permissionResult == PermissionStatus.Granted)
                    await NavigateToAsync<ScanQrCodeViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Each view-all handler uses IsBusy as a guard, so repeated taps start only one navigation
        /// and the flag is released in finally.
        /// </summary>
        async void ViewAllEvents()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await NavigateToAsync<EventViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// No guest check; any user can open the full featured product list.
        /// </summary>
        async void ViewAllFeaturedProducts()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await NavigateToAsync<FeaturedProductViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// No guest check; any user can open the full promo list.
        /// </summary>
        async void ViewAllPromos()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                await NavigateToAsync<PromoViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Guests get the same sign-up prompt as scanning. Signed-in users open the full
        /// notification list, with true passed as navigation data.
        /// </summary>
        async void ViewAllNotifications()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    bool result = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (result)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }

                await NavigateToAsync<NotificationViewModel>(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The tapped notification itself is passed as navigation data to the detail page, once the
        /// guest check has passed.
        /// </summary>
        async void OnNotificationTapped(FSMNotification_Mobile param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    bool result = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (result)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }

                await NavigateToAsync<NotificationDetailViewModel>(param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Guests cannot open the profile page; they get the same prompt and sign-up path as the
        /// other account-only actions.
        /// </summary>
        async void OnProfilePictureTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    bool result = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (result)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }

                await NavigateToAsync<ProfileViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Signed-in users go to UserPointQueryViewModel with no navigation data; guests get the
        /// sign-up prompt instead.
        /// </summary>
        async void OnBalanceTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    bool result = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (result)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }

                await NavigateToAsync<UserPointQueryViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
