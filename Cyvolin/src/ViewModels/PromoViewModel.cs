/*
 * Drives a paged list of promotions that can be narrowed by one outlet, one category and a
 * preferred-products flag. Every reload goes through LoadDataSources. A clean load (cleanAll true)
 * asks the service for offset zero and replaces Promos. An incremental load skips the items
 * already shown and merges the new ones in. RemainingItemsThreshold switches incremental loading:
 * -1 while no further page is expected, DefaultRemainingItemsThreshold once a full first page
 * arrives. The outlet and category pick lists are requested once, from the constructor, and the
 * outlet list is filtered locally through SearchText.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class PromoViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Replaced as a whole by a clean load and extended by later pages, so bindings see both
        /// kinds of change.
        /// </summary>
        private ObservableCollection<Models.Promo> _promos;
        private ObservableCollection<OutletPromo> _outletPromos;

        private bool _isSearchVisible;
        private string _searchText;
        /// <summary>
        /// The outlet list offered to the user, rebuilt from AllOutletPromo by the SearchText
        /// setter on every assignment.
        /// </summary>
        private ObservableCollection<OutletPromo> _outletPromoSource;
        private OutletPromo _selectedOutletPromo;

        private ObservableCollection<ProductOnlineCategory> _categorySource;
        private ProductOnlineCategory _selectedCategory;

        private bool _isPreferredProductsOnly;
        private bool _isSearchByOutlet;
        private bool _isSearchByCategory;

        private bool _isRefreshingPromo;
        private bool _isLoadingPromo;
        /// <summary>
        /// Holds -1 while no further page is expected; LoadDataSources switches it between -1 and
        /// DefaultRemainingItemsThreshold.
        /// </summary>
        private int _remainingItemsThreshold;

        public const int DefaultRemainingItemsThreshold = 5;
        /// <summary>
        /// A first page with exactly this many items is taken as a sign that more may follow. The
        /// value is only compared here and is not sent to the service.
        /// </summary>
        public const int DefaultTake = 30;

        private readonly IPromoService PromoService;
        private readonly IOutletPromoService OutletPromoService;
        public readonly IProductOnlineCategoryService ProductOnlineCategoryService;

        #endregion

        #region Properties

        public ObservableCollection<Models.Promo> Promos
        {
            get { return _promos; }
            set { _promos = value; OnPropertyChanged(nameof(Promos)); }
        }

        public ObservableCollection<OutletPromo> OutletPromos
        {
            get { return _outletPromos; }
            set { _outletPromos = value; OnPropertyChanged(nameof(OutletPromos)); }
        }

        public ObservableCollection<OutletPromo> OutletPromoSource
        {
            get { return _outletPromoSource; }
            set { _outletPromoSource = value; OnPropertyChanged(nameof(OutletPromoSource)); }
        }

        /// <summary>
        /// Full outlet list sorted by Name. SearchText checks it for null because the constructor
        /// sets SearchText before this list exists.
        /// </summary>
        public List<OutletPromo> AllOutletPromo { get; set; }

        public ObservableCollection<ProductOnlineCategory> CategorySource
        {
            get { return _categorySource; }
            set { _categorySource = value; OnPropertyChanged(nameof(CategorySource)); }
        }
        public List<ProductOnlineCategory> AllCategories { get; set; }

        public bool IsSearchVisible
        {
            get { return _isSearchVisible; }
            set { _isSearchVisible = value; OnPropertyChanged(nameof(IsSearchVisible)); }
        }

        public OutletPromo SelectedOutletPromo
        {
            get { return _selectedOutletPromo; }
            // IsFiltersApplied is derived from this property, so it is announced here as well.
            set { _selectedOutletPromo = value; OnPropertyChanged(nameof(SelectedOutletPromo)); OnPropertyChanged(nameof(IsFiltersApplied)); }
        }

        public ProductOnlineCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set { _selectedCategory = value; OnPropertyChanged(nameof(SelectedCategory)); OnPropertyChanged(nameof(IsFiltersApplied)); }
        }

        public string SearchText
        {
            get { return _searchText; }
            // Rebuilds OutletPromoSource from AllOutletPromo on each assignment. A null list gives
            // an empty source, and empty text gives the full list. Any other text keeps names that
            // contain it, ignoring case: "mall" matches "City Mall". If building the list throws,
            // the error goes to ExceptionHandler and the old source stays, but the new text is
            // still stored and announced.
            set
            {
                _searchText = value;

                try
                {
                    if (AllOutletPromo == null)
                        OutletPromoSource = new ObservableCollection<OutletPromo>();
                    else
                        if (string.IsNullOrEmpty(_searchText))
                        OutletPromoSource = new ObservableCollection<OutletPromo>(AllOutletPromo);
                    else
                        OutletPromoSource = new ObservableCollection<OutletPromo>(AllOutletPromo.Where(c => c.Name.ToLower().Contains(value.ToLower())));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Only an outlet choice counts here; a selected category alone leaves this false.
        /// </summary>
        public bool IsFiltersApplied => SelectedOutletPromo != null;

        public bool IsPreferredProductsOnly
        {
            get { return _isPreferredProductsOnly; }
            set { _isPreferredProductsOnly = value; OnPropertyChanged(nameof(IsPreferredProductsOnly)); }
        }
        public bool IsSearchByOutlet
        {
            get { return _isSearchByOutlet; }
            set { _isSearchByOutlet = value; OnPropertyChanged(nameof(IsSearchByOutlet)); }
        }
        public bool IsSearchByCategory
        {
            get { return _isSearchByCategory; }
            set { _isSearchByCategory = value; OnPropertyChanged(nameof(IsSearchByCategory)); }
        }

        public bool IsRefreshingPromos
        {
            get { return _isRefreshingPromo; }
            set { _isRefreshingPromo = value; OnPropertyChanged(nameof(IsRefreshingPromos)); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand CommandPromoTapped => new Command<Models.Promo>((Models.Promo param) => OnPromoTapped(param));
        public ICommand CommandClearOutletPromo => new Command(() => OnClearOutletPromo());
        public ICommand CommandClearProductOnlineCategory => new Command(() => OnClearProductOnlineCategory());

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set { _remainingItemsThreshold = value; OnPropertyChanged(nameof(RemainingItemsThreshold)); }
        }
        /// <summary>
        /// The view asks for more items through this command; it is ignored while Promos is empty
        /// or null. An empty first page therefore never turns into a chain of incremental requests.
        /// </summary>
        public ICommand CommandLoadMore
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if ((Promos?.Count ?? 0) == 0)
                            return;

                        await LoadDataSources(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Always a clean reload. IsRefreshingPromos is reset in the finally block of
        /// LoadDataSources, even when the load is dropped while busy.
        /// </summary>
        public ICommand CommandPullToRefresh => new Command(async () => await LoadDataSources(true));

        public ICommand CommandPreferredProductsChanged => new Command(async () => await OnFilterPreferredProductsChanged());

        /// <summary>
        /// Guests cannot use the preferred-products filter. Turning it on is undone and a sign-up
        /// offer shown, and guests get no reload in either direction. For other users the list is
        /// reloaded from scratch with the new flag.
        /// </summary>
        private async Task OnFilterPreferredProductsChanged()
        {
            try
            {
                if (App.SettingsService.IsGuestUser)
                {
                    if (IsPreferredProductsOnly)
                    {
                        // Reset before the dialog, so the switch goes back off whatever the answer
                        // is.
                        IsPreferredProductsOnly = false;

                        var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                        if (confirmCreateAccount)
                        {
                            await NavigateToAsync<SignUpViewModel>();
                            Functions.Analytics_TrackEvent("SignUp_1_Profile");
                        }
                    }
                    return;
                }
                await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion


        /// <summary>
        /// Time of the last successful first-page load; OnViewAppearing uses it to refresh at most
        /// about once an hour.
        /// </summary>
        public DateTimeOffset? LastForceRefresh { get; set; }
        public bool IsLoadingPromo { get { return _isLoadingPromo; } set { _isLoadingPromo = value; OnPropertyChanged(nameof(IsLoadingPromo)); } }

        public PromoViewModel(INavigationService navigationService, IPromoService promoService, IOutletPromoService outletPromoService, IProductOnlineCategoryService productOnlineCategoryService)
            : base(navigationService)
        {
            try
            {
                // Incremental loading stays off until a full first page has arrived.
                RemainingItemsThreshold = -1;
                PromoService = promoService;
                OutletPromoService = outletPromoService;
                ProductOnlineCategoryService = productOnlineCategoryService;
                Promos = new ObservableCollection<Models.Promo>();
                SelectedOutletPromo = null;
                SelectedCategory = null;
                // Setting the property rather than the field also gives OutletPromoSource an empty
                // list, since AllOutletPromo is still null here.
                SearchText = string.Empty;
                AllOutletPromo = new List<OutletPromo>();
                AllCategories = new List<ProductOnlineCategory>();
                IsSearchByOutlet = true;
                IsSearchByCategory = false;

                // Fire-and-forget; the continuation runs on the main thread and replaces the
                // lists whenever the service answers. A faulted task throws at task.Result and is
                // handled below.
                OutletPromoService.GetItemsLiveAsync().ContinueWith((task) =>
                {
                    try
                    {
                        if (task.Result != null)
                        {
                            // Sorted here so both the full and the filtered list show outlets
                            // alphabetically.
                            AllOutletPromo = task.Result.OrderBy(x => x.Name).ToList();
                            // The setter shows them filtered by what was typed so far.
                            SearchText = SearchText;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                ProductOnlineCategoryService.GetItemsLiveAsync().ContinueWith((task) =>
                {
                    try
                    {
                        if (task.Result != null)
                        {
                            // Categories have no local search, so CategorySource is a plain copy
                            // of the sorted list.
                            AllCategories = task.Result.OrderBy(x => x.Description).ToList();
                            CategorySource = new ObservableCollection<ProductOnlineCategory>(AllCategories);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                OutletPromos = new ObservableCollection<OutletPromo>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #region Overridable methods

        /// <summary>
        /// Reloads from scratch on the first appearance, or when the last full load is over an hour
        /// old. With a load at 10:00, appearing at 10:30 keeps the list and appearing at 11:05
        /// reloads it. LastForceRefresh is only stamped when a first page comes back, so a failed
        /// load is retried on the next appearance.
        /// </summary>
        public override async void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                if (LastForceRefresh.HasValue == false || LastForceRefresh.Value.AddHours(1) < DateTimeOffset.Now)
                    await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();

                // Closing the search panel on leave means the page comes back showing the list.
                IsSearchVisible = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Back first closes an open search panel; only a second back leaves the page.
        /// </summary>
        public async override Task GoBackAsync(object parameter = null)
        {
            try
            {
                if (IsSearchVisible)
                    IsSearchVisible = false;
                else
                    await base.GoBackAsync(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion



        /// <summary>
        /// With 30 promos shown and cleanAll false, skip is 30 and the returned items are merged
        /// in. If that page is empty, the threshold becomes -1 and paging stops. A clean load uses
        /// skip 0, replaces the list and stamps LastForceRefresh. It turns paging on only if
        /// exactly DefaultTake items came back.
        /// </summary>
        private async Task LoadDataSources(bool cleanAll)
        {
            // A call made during another load is dropped, not queued, and leaves the flags
            // untouched.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                // True only for incremental loads; clean loads leave it false.
                IsLoadingPromo = !cleanAll;

                if (cleanAll)
                    RemainingItemsThreshold = -1;

                var skip = 0;

                // A null Promos also gives skip 0, so such a call is handled as a first page even
                // when cleanAll is false.
                if (Promos != null && !cleanAll)
                    skip = Promos.Count;

                List<Models.Promo> result = await PromoService.GetItemsLiveAsync_List(SelectedOutletPromo, SelectedCategory, IsPreferredProductsOnly, skip, false);

                if (result != null)
                {
                    // The branch depends on skip rather than cleanAll, so it also covers the
                    // null-Promos case.
                    if (skip == 0)
                    {
                        Promos = new ObservableCollection<Models.Promo>(result);

                        LastForceRefresh = DateTimeOffset.Now;

                        // 30 items turn paging on with threshold 5; 29 items leave it at -1.
                        if (Promos.Count == DefaultTake)
                            RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    else
                    {
                        // A non-empty later page keeps the current threshold, so paging goes on
                        // until a page comes back empty.
                        if (result.Count == 0)
                            RemainingItemsThreshold = -1;

                        foreach (var item in result)
                            Promos.AddOrReplace(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // The flags are cleared on success and on failure alike, so a failed load does not
                // leave the page stuck in a loading or refreshing state.
                IsBusy = false;
                IsRefreshingPromos = false;
                IsLoadingPromo = false;
            }
        }

        /// <summary>
        /// Ignored during a load. Opens the product by its ProductID, and the analytics event is
        /// only sent after navigation returns without an exception.
        /// </summary>
        async void OnPromoTapped(Models.Promo param)
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                await NavigateToAsync<ProductViewModel>(param.ProductID);

                Functions.Analytics_TrackEvent("Promo");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Stores the outlet, closes the search panel and clears the typed text, which also
        /// restores the full outlet list. It then reloads from the first page with the new filter.
        /// </summary>
        public async void OnOutletPromoSelected(OutletPromo param)
        {
            try
            {
                SelectedOutletPromo = param;
                IsSearchVisible = false;
                SearchText = string.Empty;
                await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Same sequence as for an outlet. Clearing SearchText resets the outlet list; category
        /// choices are not filtered by it.
        /// </summary>
        public async void OnProductOnlineCategorySelected(ProductOnlineCategory param)
        {
            try
            {
                SelectedCategory = param;
                IsSearchVisible = false;
                SearchText = string.Empty;
                await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Removing the outlet filter needs a clean reload so that items from the filtered result
        /// do not stay mixed in.
        /// </summary>
        private async void OnClearOutletPromo()
        {
            try
            {
                SelectedOutletPromo = null;
                await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Same as clearing the outlet: drop the filter, then reload from the first page.
        /// </summary>
        private async void OnClearProductOnlineCategory()
        {
            try
            {
                SelectedCategory = null;
                await LoadDataSources(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Toggles the search panel; GoBackAsync and OnViewDisappearing also close it.
        /// </summary>
        public void OnSearchTapped()
        {
            IsSearchVisible = !IsSearchVisible;
        }
    }
}
