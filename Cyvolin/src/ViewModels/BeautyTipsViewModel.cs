/*
 * Keeps four paged lists of beauty tips (recent, popular, favorites, new) that are fetched from
 * BeautyTipService and filtered by the selected category and the preferred-products flag, along
 * with a category picker whose entries are narrowed by search text. OnViewAppearing reloads any
 * list that has not been refreshed from its start within the last hour, and the load-more commands
 * append the next page to a list. Category, clear-filter, preferred-products and pull-to-refresh
 * changes all go through LoadDataSources, which restarts all four lists and bumps _reloads so that
 * answers to older requests are dropped. Each LoadDataSource_ method guards with its own
 * IsLoading_ flag, requests from an offset, and applies the answer on the main thread. Recent and
 * favorites never load for guest users.
 */
using static Cyvolin.Enumerations;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using System.Windows.Input;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using JalteTo.Mobile.Core.Models;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Extensions;
using System.Runtime.CompilerServices;

namespace Cyvolin.ViewModels
{
    public class BeautyTipsViewModel : ViewModelBase
    {
        #region Fields

        ObservableCollection<BeautyTip> _beautyTipsNew;
        ObservableCollection<BeautyTip> _beautyTipsRecent;
        ObservableCollection<BeautyTip> _beautyTipsPopular;
        ObservableCollection<Category> _categorySource;
        Category _selectedCategory;
        bool _isSearchVisible;
        string _searchText;
        ObservableCollection<BeautyTip> _beautyTipsFavorites;
        bool _isLoading_Recent;
        bool _isLoading_Popular;
        bool _isLoading_New;
        bool _isLoading_Favorites;
        /// <summary>
        /// Each load captures this value when its request starts and compares it when the answer
        /// arrives. For example, a request starts at 0, a category tap raises the count to 1, and
        /// the old answer is then ignored.
        /// </summary>
        int _reloads;
        bool _isPreferredProductsOnly;
        bool _isRefreshingData;
        /// <summary>
        /// -1 is set at construction, on every restart and when a later page comes back empty.
        /// DefaultRemainingItemsThreshold is set only when a first page holds more than that many
        /// items; the other three thresholds follow the same rule.
        /// </summary>
        int _remainingItemsThreshold_Recent;
        int _remainingItemsThreshold_Popular;
        int _remainingItemsThreshold_Favorites;
        int _remainingItemsThreshold_New;

        #endregion

        #region Services

        public readonly IBeautyTipService BeautyTipService;
        public readonly ICategoryService CategoryService;

        #endregion

        #region Properties

        public ObservableCollection<BeautyTip> BeautyTipsRecent
        {
            get { return _beautyTipsRecent; }
            set { _beautyTipsRecent = value; OnPropertyChanged(nameof(BeautyTipsRecent)); }
        }

        public ObservableCollection<BeautyTip> BeautyTipsPopular
        {
            get { return _beautyTipsPopular; }
            set { _beautyTipsPopular = value; OnPropertyChanged(nameof(BeautyTipsPopular)); }
        }

        public ObservableCollection<BeautyTip> BeautyTipsNew
        {
            get { return _beautyTipsNew; }
            set { _beautyTipsNew = value; OnPropertyChanged(nameof(BeautyTipsNew)); }
        }

        public ObservableCollection<BeautyTip> BeautyTipsFavorites
        {
            get { return _beautyTipsFavorites; }
            set { _beautyTipsFavorites = value; OnPropertyChanged(nameof(BeautyTipsFavorites)); }
        }

        public ObservableCollection<Category> CategorySource
        {
            get { return _categorySource; }
            set
            {
                _categorySource = value;
                OnPropertyChanged(nameof(CategorySource));
            }
        }

        /// <summary>
        /// Holds the full category list, sorted by Description. Assigning it does not refresh
        /// CategorySource; only the SearchText setter rebuilds that.
        /// </summary>
        public List<Category> AllCategories { get; set; }

        public bool IsSearchVisible
        {
            get { return _isSearchVisible; }
            set
            {
                _isSearchVisible = value;
                OnPropertyChanged(nameof(IsSearchVisible));
            }
        }

        /// <summary>
        /// Also raises IsFiltersApplied because that getter is derived from this field. Setting it
        /// does not reload anything; callers follow up with LoadDataSources.
        /// </summary>
        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
                OnPropertyChanged(nameof(IsFiltersApplied));
            }
        }

        /// <summary>
        /// Every assignment rebuilds CategorySource from AllCategories, even when the text has not
        /// changed; the constructor's continuation relies on this. Matching lowercases both sides,
        /// so "lip" and "LIP" both match a category described as "Lipstick".
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                try
                {
                    // With no category list the picker gets an empty collection; with empty text
                    // it gets all categories. If filtering throws, CategorySource keeps its
                    // previous value, but SearchText is still stored and announced.
                    if (AllCategories == null)
                        CategorySource = new ObservableCollection<Category>();
                    else if (string.IsNullOrEmpty(_searchText))
                        CategorySource = new ObservableCollection<Category>(AllCategories);
                    else
                        CategorySource = new ObservableCollection<Category>(AllCategories.Where(c => c.Description.ToLower().Contains(value.ToLower())));
                }
                catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Only the category counts as a filter here; neither the preferred-products flag nor the
        /// search text affects this value.
        /// </summary>
        public bool IsFiltersApplied
        {
            get { return (SelectedCategory != null); }
        }

        public bool IsLoading_Recent
        {
            get { return _isLoading_Recent; }
            set { _isLoading_Recent = value; OnPropertyChanged(nameof(IsLoading_Recent)); }
        }

        public bool IsLoading_Popular
        {
            get { return _isLoading_Popular; }
            set { _isLoading_Popular = value; OnPropertyChanged(nameof(IsLoading_Popular)); }
        }

        public bool IsLoading_New
        {
            get { return _isLoading_New; }
            set { _isLoading_New = value; OnPropertyChanged(nameof(IsLoading_New)); }
        }

        public bool IsLoading_Favorites
        {
            get { return _isLoading_Favorites; }
            set { _isLoading_Favorites = value; OnPropertyChanged(nameof(IsLoading_Favorites)); }
        }

        public bool IsPreferredProductsOnly
        {
            get { return _isPreferredProductsOnly; }
            set { _isPreferredProductsOnly = value; OnPropertyChanged(nameof(IsPreferredProductsOnly)); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command with no CanExecute predicate, so these commands can
        /// always run and keep no state between reads.
        /// </summary>
        public ICommand CommandBeautyTipTapped { get => new Command<BeautyTip>((BeautyTip param) => OnBeautyTipTapped(param)); }
        public ICommand CommandCategorySelected { get => new Command<Category>((Category param) => OnCategorySelected(param)); }
        /// <summary>
        /// Does the same as OnSearchTapped, but without its exception handling.
        /// </summary>
        public ICommand CommandSearchTapped { get => new Command(() => IsSearchVisible = !IsSearchVisible); }
        public ICommand CommandClearFilter { get => new Command(() => OnClearFilter()); }
        public ICommand CommandPreferredProductsChanged { get => new Command(() => OnFilterPreferredProductsChanged()); }

        /// <summary>
        /// Set only when a page loaded from offset 0 arrives, which OnViewAppearing uses for its
        /// one-hour check. Appending a page leaves it unchanged.
        /// </summary>
        public DateTimeOffset? LastForceRefresh_Recent { get; set; }
        public DateTimeOffset? LastForceRefresh_Popular { get; set; }
        public DateTimeOffset? LastForceRefresh_Favorites { get; set; }
        public DateTimeOffset? LastForceRefresh_New { get; set; }

        public int RemainingItemsThreshold_Recent
        {
            get { return _remainingItemsThreshold_Recent; }
            set
            {
                _remainingItemsThreshold_Recent = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold_Recent));
            }
        }

        public int RemainingItemsThreshold_Popular
        {
            get { return _remainingItemsThreshold_Popular; }
            set
            {
                _remainingItemsThreshold_Popular = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold_Popular));
            }
        }

        public int RemainingItemsThreshold_Favorites
        {
            get { return _remainingItemsThreshold_Favorites; }
            set
            {
                _remainingItemsThreshold_Favorites = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold_Favorites));
            }
        }

        public int RemainingItemsThreshold_New
        {
            get { return _remainingItemsThreshold_New; }
            set
            {
                _remainingItemsThreshold_New = value;
                OnPropertyChanged(nameof(RemainingItemsThreshold_New));
            }
        }

        /// <summary>
        /// When a first page holds 3 items or fewer, the threshold stays at -1.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 3;
        /// <summary>
        /// Used only as a minimum list size before load-more may run; the page size itself is not
        /// passed to GetRange.
        /// </summary>
        public const int DefaultTake = 10;

        public ICommand CommandLoadMore_Recent
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (BeautyTipsRecent == null) return;
                        // Counts the whole list rather than the last page. For example, a first
                        // page of 7 items turns the threshold on (7 > 3), but load-more still does
                        // nothing because 7 < 10.
                        if (BeautyTipsRecent.Count < DefaultTake)
                            return;

                        // Passing false makes the load request from the current item count and
                        // append the result.
                        LoadDataSource_Recent(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }
                });
            }
        }

        /// <summary>
        /// Same as the recent list's load-more, applied to favorites; guest users are stopped
        /// inside the load itself.
        /// </summary>
        public ICommand CommandLoadMore_Favorites
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (BeautyTipsFavorites == null) return;
                        if (BeautyTipsFavorites.Count < DefaultTake)
                            return;

                        LoadDataSource_Favorites(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }
                });
            }
        }

        /// <summary>
        /// Same gating as the other load-more commands: nothing happens until the popular list
        /// holds at least DefaultTake items.
        /// </summary>
        public ICommand CommandLoadMore_Popular
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (BeautyTipsPopular == null) return;
                        if (BeautyTipsPopular.Count < DefaultTake)
                            return;

                        LoadDataSource_Popular(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }
                });
            }
        }

        /// <summary>
        /// Same gating for the new list. Once a later page comes back empty, the threshold drops to
        /// -1.
        /// </summary>
        public ICommand CommandLoadMore_New
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (BeautyTipsNew == null) return;
                        if (BeautyTipsNew.Count < DefaultTake)
                            return;

                        LoadDataSource_New(false);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e);
                    }
                });
            }
        }

        /// <summary>
        /// Restarts all four lists from their start. IsRefreshingData is set back to false by
        /// whichever load finishes first, including a load-more.
        /// </summary>
        public ICommand CommandPullToRefresh { get => new Command(() => LoadDataSources()); }

        public bool IsRefreshingData
        {
            get { return _isRefreshingData; }
            set { _isRefreshingData = value; OnPropertyChanged(nameof(IsRefreshingData)); }
        }

        /// <summary>
        /// Read live from the settings on each get, and no change notification is raised for it.
        /// </summary>
        public bool IsGuestUser
        {
            get { return App.SettingsService.IsGuestUser; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Nothing is fetched from BeautyTipService here; the lists first load when the view
        /// appears.
        /// </summary>
        public BeautyTipsViewModel(INavigationService navigationService, IBeautyTipService beautyTipService, ICategoryService categoryService) : base(navigationService)
        {
            try
            {
                // Keeps load-more off until each list has received its first page.
                RemainingItemsThreshold_Favorites = -1;
                RemainingItemsThreshold_New = -1;
                RemainingItemsThreshold_Popular = -1;
                RemainingItemsThreshold_Recent = -1;

                BeautyTipService = beautyTipService;
                CategoryService = categoryService;

                SelectedCategory = null;
                // Runs while AllCategories is still null, so CategorySource becomes an empty
                // collection rather than throwing.
                SearchText = string.Empty;
                AllCategories = new List<Category>();
                IsPreferredProductsOnly = false;

                // Categories load in the background while the constructor returns; until the
                // result arrives AllCategories is an empty list and the search shows no
                // categories. The result is taken on the main thread.
                CategoryService.GetItemsLiveAsync((int)CategoryType.BeautyTip).ContinueWith(task =>
                {
                    try
                    {
                        // If the fetch failed, reading Result throws, and the exception goes to
                        // the handler; a null or failed result leaves AllCategories as the empty
                        // list.
                        if (task.Result != null)
                        {
                            AllCategories = task.Result.OrderBy(x => x.Description).ToList();
                            // The setter shows them filtered by what was typed so far.
                            SearchText = SearchText;
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        #endregion

        #region View functions

        /// <summary>
        /// Each list is checked on its own. For example, a list loaded 30 minutes ago is left
        /// alone, while one loaded 65 minutes ago is reloaded from its start. A list whose load is
        /// still running is skipped, because this path does not clear the IsLoading_ flags or bump
        /// _reloads.
        /// </summary>
        override public void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                // For guest users, the recent and favorites loads return at once, so their
                // LastForceRefresh stays null and they pass this check on every appearance without
                // loading.
                if(LastForceRefresh_Recent == null || LastForceRefresh_Recent.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Recent(true);

                if (LastForceRefresh_Popular == null || LastForceRefresh_Popular.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Popular(true);

                if (LastForceRefresh_Favorites == null || LastForceRefresh_Favorites.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Favorites(true);

                if (LastForceRefresh_New == null || LastForceRefresh_New.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_New(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Only hides the search panel; the typed text and the filtered categories are kept.
        /// </summary>
        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();
                IsSearchVisible = false;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        #endregion

        #region Load Sources

        /// <summary>
        /// Called by pull-to-refresh, a category tap, clearing the filter and the
        /// preferred-products toggle. Each load reads SelectedCategory and IsPreferredProductsOnly
        /// when its request starts, so these must be set before this call.
        /// </summary>
        void LoadDataSources()
        {
            try
            {
                // Turns load-more off while the lists are replaced; each first page turns it back
                // on.
                RemainingItemsThreshold_Favorites = -1;
                RemainingItemsThreshold_New = -1;
                RemainingItemsThreshold_Popular = -1;
                RemainingItemsThreshold_Recent = -1;

                // Clearing the flags lets the reloads below start even if older requests are still
                // running; counting the reload makes those older results be dropped when they arrive.
                IsLoading_Favorites = false;
                IsLoading_New = false;
                IsLoading_Popular = false;
                IsLoading_Recent = false;
                // Incremented after the flags are cleared and before any new request captures it,
                // so the new requests carry the new count.
                _reloads++;
                LoadDataSource_Recent(true);
                LoadDataSource_Popular(true);
                LoadDataSource_Favorites(true);
                LoadDataSource_New(true);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// With cleanAll true the request starts at offset 0 and the answer replaces the list;
        /// otherwise it starts at the current count and the answer is appended. For example, with
        /// 10 items loaded, load-more asks for offset 10.
        /// </summary>
        void LoadDataSource_Recent(bool cleanAll)
        {
            // Guest users get no request at all, and the flag is never set for them.
            if (IsLoading_Recent || App.SettingsService.IsGuestUser)
                return;

            try
            {
                IsLoading_Recent = true;

                // skip is captured so that, when the answer arrives, it decides between replace
                // and append by how the request was made, not by what the list holds then.
                int skip = 0, reload = _reloads;
                if (!cleanAll && BeautyTipsRecent != null)
                    skip = BeautyTipsRecent.Count;

                // The continuation itself does not run on the main thread, so it hands the work to
                // BeginInvokeOnMainThread before touching bound properties.
                BeautyTipService.GetRange(BeautyTip_GetRange_Type.RecentlyViewed, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A result from a request started before LoadDataSources restarted the
                        // lists (under the old filter) is dropped here, whether it lands before or
                        // after the newer request's.
                        if (!IsLoading_Recent || reload != _reloads) return;

                        // A dropped answer returns before this try, so it leaves the flags and
                        // IsRefreshingData to the newer request.
                        try
                        {
                            // Reading Result rethrows a failed request into the catch below. A
                            // null result leaves the list unchanged, but the finally still clears
                            // the loading flag.
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    // A new collection replaces the old one instead of clearing
                                    // it, so a single property change announces the whole first
                                    // page.
                                    BeautyTipsRecent = new ObservableCollection<BeautyTip>(task.Result);
                                    LastForceRefresh_Recent = DateTimeOffset.Now;
                                    if (BeautyTipsRecent.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Recent = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    // An empty page turns load-more off. A short but non-empty
                                    // page leaves the threshold unchanged, so one more request is
                                    // made before it turns off.
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Recent = -1;
                                    foreach (BeautyTip item in task.Result)
                                    {
                                        // Items are passed to AddOrReplace one at a time rather
                                        // than being added in bulk.
                                        BeautyTipsRecent.AddOrReplace(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                        finally
                        {
                            // Clearing the flag here allows the next load for this list.
                            // IsRefreshingData is cleared by any of the four loads.
                            IsLoading_Recent = false;
                            IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Recent, but with no guest check, so guest users do load the
        /// popular list.
        /// </summary>
        void LoadDataSource_Popular(bool cleanAll)
        {
            if (IsLoading_Popular)
                return;

            try
            {
                IsLoading_Popular = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && BeautyTipsPopular != null)
                    skip = BeautyTipsPopular.Count;

                BeautyTipService.GetRange(BeautyTip_GetRange_Type.Popular, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!IsLoading_Popular || reload != _reloads) return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    BeautyTipsPopular = new ObservableCollection<BeautyTip>(task.Result);
                                    LastForceRefresh_Popular = DateTimeOffset.Now;
                                    if (BeautyTipsPopular.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Popular = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Popular = -1;
                                    foreach (BeautyTip item in task.Result)
                                    {
                                        BeautyTipsPopular.AddOrReplace(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                        finally
                        {
                            IsLoading_Popular = false;
                            IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Recent for favorites, including the early return for guest
        /// users.
        /// </summary>
        void LoadDataSource_Favorites(bool cleanAll)
        {
            if (IsLoading_Favorites || App.SettingsService.IsGuestUser)
                return;

            try
            {
                IsLoading_Favorites = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && BeautyTipsFavorites != null)
                    skip = BeautyTipsFavorites.Count;

                BeautyTipService.GetRange(BeautyTip_GetRange_Type.Favorites, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!IsLoading_Favorites || reload != _reloads) return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    BeautyTipsFavorites = new ObservableCollection<BeautyTip>(task.Result);
                                    LastForceRefresh_Favorites = DateTimeOffset.Now;
                                    if (BeautyTipsFavorites.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Favorites = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Favorites = -1;
                                    foreach (BeautyTip item in task.Result)
                                    {
                                        BeautyTipsFavorites.AddOrReplace(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                        finally
                        {
                            IsLoading_Favorites = false;
                            IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Recent for the new list, with no guest check.
        /// </summary>
        void LoadDataSource_New(bool cleanAll)
        {
            if (IsLoading_New)
                return;

            try
            {
                IsLoading_New = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && BeautyTipsNew != null)
                    skip = BeautyTipsNew.Count;

                BeautyTipService.GetRange(BeautyTip_GetRange_Type.New, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!IsLoading_New || reload != _reloads) return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    BeautyTipsNew = new ObservableCollection<BeautyTip>(task.Result);
                                    LastForceRefresh_New = DateTimeOffset.Now;
                                    if (BeautyTipsNew.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_New = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_New = -1;
                                    foreach (BeautyTip item in task.Result)
                                    {
                                        BeautyTipsNew.AddOrReplace(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                        finally
                        {
                            IsLoading_New = false;
                            IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        #endregion

        #region Other local functions

        /// <summary>
        /// Fetches a fresh copy of the tapped tip by its ID and navigates with that copy, not with
        /// the list item. If the fetch or the navigation throws, the analytics event is not sent,
        /// and a null param ends up in the handler.
        /// </summary>
        private async void OnBeautyTipTapped(BeautyTip param)
        {
            // Only IsLoading is set here, and it is independent of IsBusy, so this check does not
            // block a second tap while the first is still loading.
            if (IsBusy) return;

            try
            {
                IsLoading = true;

                //Get Live Item
                BeautyTip liveItem = await BeautyTipService.GetItemLiveAsync(param.BeautyTipID);
                //Navigate to Details
                await NavigateToAsync<BeautyTipsDetailViewModel>(liveItem);
                //Track Event
                Functions.Analytics_TrackEvent("BeautyTip", null);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// SelectedCategory is set before LoadDataSources so that the restarted requests pick up
        /// the new category. Clearing SearchText also restores the full category list for the next
        /// time the search panel opens.
        /// </summary>
        public void OnCategorySelected(Category param)
        {
            try
            {
                SelectedCategory = param;

                IsSearchVisible = false;
                SearchText = string.Empty;

                //Load Data
                LoadDataSources();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Leaves the search text and the search panel's visibility as they are; only the category
        /// filter is dropped before the restart.
        /// </summary>
        void OnClearFilter()
        {
            try
            {
                SelectedCategory = null;

                //Load Data
                LoadDataSources();
            }
            catch(Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        public void OnSearchTapped()
        {
            try
            {
                IsSearchVisible = !IsSearchVisible;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// A guest who turns the flag on has it switched back off and is offered sign-up. A guest
        /// who turns it off returns without any reload.
        /// </summary>
        async void OnFilterPreferredProductsChanged()
        {
            try
            {
                if (App.SettingsService.IsGuestUser)
                {
                    if (IsPreferredProductsOnly)
                    {
                        //Set filter back
                        IsPreferredProductsOnly = false;
                        // The dialog has an empty title. Declining only closes it, and the flag
                        // stays off.
                        bool confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"),
                                                                                    "",
                                                                                    Translator.Translate("Yes"),
                                                                                    Translator.Translate("No"));
                        if (confirmCreateAccount)
                        {
                            //Navigate to Sign Up
                            await NavigateToAsync<SignUpViewModel>();
                            Functions.Analytics_TrackEvent("SignUp_1_Profile", null);
                        }
                    }
                    // Guests never reach LoadDataSources from here, so the lists keep the state
                    // they had before the toggle.
                    return;
                }

                // For signed-in users, every toggle restarts all four lists with the new flag
                // value.
                LoadDataSources();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        #endregion
    }
}
