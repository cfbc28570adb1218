/*
 * Keeps four paged recipe lists (recently viewed, popular, favorites and new) and a searchable
 * category list for one screen. Each list is filled by a LoadDataSource_ method that asks
 * RecipeService.GetRange for one page and applies the result on the main thread. A per-list
 * IsLoading flag and the shared _reloads counter decide whether a late callback still counts.
 * Choosing a category, clearing it, switching the preferred-products filter or pulling to refresh
 * calls LoadDataSources, which resets every list. Showing the view reloads only lists never loaded
 * or last fully loaded over an hour ago.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using Cyvolin.Models;
using Cyvolin.Services;
using Cyvolin.Views;

using static Cyvolin.Enumerations;

using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// Recently viewed and favorites are never requested for a guest user; popular and new are
    /// requested for everyone.
    /// </summary>
    public class RecipesViewModel : ViewModelBase
    {
        #region Attributes

        private ObservableCollection<Recipe> _recipesNew;
        private ObservableCollection<Recipe> _recipesRecent;
        private ObservableCollection<Recipe> _recipesPopular;
        private ObservableCollection<Category> _categorySource;
        private Category _selectedCategory;
        private bool _isSearchVisible;
        private string _searchText;
        private ObservableCollection<Recipe> _recipesFavorites;
        private bool _isLoading_Recent;
        private bool _isLoading_Popular;
        private bool _isLoading_New;
        private bool _isLoading_Favorites;
        /// <summary>
        /// Generation counter raised by each LoadDataSources call. Every request copies it at
        /// start, and its callback drops the result if the value has moved on since then.
        /// </summary>
        private int _reloads;
        private bool _isPreferredProductsOnly;
        private bool _isRefreshingData;
        /// <summary>
        /// Per-list paging thresholds. They are -1 until a first page holds more than
        /// DefaultRemainingItemsThreshold items, and drop back to -1 when an appended page comes
        /// back empty.
        /// </summary>
        private int _remainingItemsThreshold_Recent;
        private int _remainingItemsThreshold_Popular;
        private int _remainingItemsThreshold_Favorites;
        private int _remainingItemsThreshold_New;

        /// <summary>
        /// A first page of 3 or fewer items leaves the list's threshold at -1.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 3;
        /// <summary>
        /// Used only to decide whether a list may ask for more: a list holding fewer than 10 items
        /// is treated as fully loaded.
        /// </summary>
        public const int DefaultTake = 10;

        #endregion

        #region Constructor

        public readonly IRecipeService RecipeService;
        public readonly ICategoryService CategoryService;
        /// <summary>
        /// Only starts the category fetch; the recipe lists stay null until the view appears or a
        /// reload runs.
        /// </summary>
        public RecipesViewModel(INavigationService navigationService, IRecipeService recipeService, ICategoryService categoryService)
            : base(navigationService)
        {
            try
            {
                // -1 is the value used while no further page should be requested.
                RemainingItemsThreshold_Favorites = -1;
                RemainingItemsThreshold_New = -1;
                RemainingItemsThreshold_Popular = -1;
                RemainingItemsThreshold_Recent = -1;
                RecipeService = recipeService;
                CategoryService = categoryService;
                SelectedCategory = null;
                // At this point AllCategories is still null, so the setter takes its null branch
                // and CategorySource becomes an empty collection.
                SearchText = string.Empty;
                AllCategories = new System.Collections.Generic.List<Category>();
                IsPreferredProductsOnly = false;

                // Categories load in the background, so CategorySource stays empty until this
                // continuation runs on the main thread. AllCategories starts as an empty list, so
                // SearchText filtering before then yields an empty source.
                this.CategoryService.GetItemsLiveAsync((int)CategoryType.Recipe).ContinueWith(task =>
                 {
                     try
                     {
                         // A null result leaves the empty AllCategories list in place. A faulted
                         // task throws on Result and is passed to ExceptionHandler.
                         if (task.Result != null)
                         {
                             // Sorted once here by Description, so each filtered CategorySource
                             // keeps alphabetical order.
                             AllCategories = task.Result.OrderBy(x => x.Description).ToList(); ;
                             // The setter shows them filtered by what was typed so far.
                             SearchText = SearchText;
                         }
                     }
                     catch (Exception ex)
                     {
                         ExceptionHandler.HandleException(ex);
                     }
                 }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<Recipe> RecipesRecent
        {
            get { return _recipesRecent; }
            set { _recipesRecent = value; OnPropertyChanged(); }
        }

        public ObservableCollection<Recipe> RecipesPopular
        {
            get { return _recipesPopular; }
            set { _recipesPopular = value; OnPropertyChanged(); }
        }

        public ObservableCollection<Recipe> RecipesNew
        {
            get { return _recipesNew; }
            set { _recipesNew = value; OnPropertyChanged(); }
        }

        public ObservableCollection<Recipe> RecipesFavorites
        {
            get { return _recipesFavorites; }
            set { _recipesFavorites = value; OnPropertyChanged(); }
        }

        public ObservableCollection<Category> CategorySource
        {
            get { return _categorySource; }
            set { _categorySource = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Full, unfiltered category list. CategorySource is always rebuilt from it and never
        /// edited directly.
        /// </summary>
        public List<Category> AllCategories { get; set; }

        public bool IsSearchVisible
        {
            get { return _isSearchVisible; }
            set { _isSearchVisible = value; OnPropertyChanged(); }
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            // IsFiltersApplied is computed from this property, so its change is raised here as
            // well.
            set { _selectedCategory = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsFiltersApplied)); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Each assignment rebuilds CategorySource, even when the text has not changed; the
                // constructor's continuation relies on this.
                _searchText = value;
                try
                {
                    // Null only during construction, before AllCategories is first assigned.
                    if (AllCategories == null)
                        CategorySource = new ObservableCollection<Category>();
                    else
                    {
                        // The match is a case-insensitive substring test on Description, so "cake"
                        // keeps "Cheesecake". A category with a null Description throws in the
                        // filter, and CategorySource then keeps its previous content.
                        if (string.IsNullOrEmpty(_searchText))
                            CategorySource = new ObservableCollection<Category>(AllCategories);
                        else
                            CategorySource = new ObservableCollection<Category>(AllCategories.Where(c => c.Description.ToLower().Contains(value.ToLower())));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                // Raised even when filtering failed, so a binding still sees the new text.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while a category is selected. The preferred-products switch does not count
        /// toward it.
        /// </summary>
        public bool IsFiltersApplied
        {
            get
            {
                return SelectedCategory != null;
            }
        }


        public bool IsLoading_Recent
        {
            get { return _isLoading_Recent; }
            set { _isLoading_Recent = value; OnPropertyChanged(); }
        }

        public bool IsLoading_Popular
        {
            get { return _isLoading_Popular; }
            set { _isLoading_Popular = value; OnPropertyChanged(); }
        }

        public bool IsLoading_New
        {
            get { return _isLoading_New; }
            set { _isLoading_New = value; OnPropertyChanged(); }
        }

        public bool IsLoading_Favorites
        {
            get { return _isLoading_Favorites; }
            set { _isLoading_Favorites = value; OnPropertyChanged(); }
        }

        public bool IsPreferredProductsOnly
        {
            get
            {
                return _isPreferredProductsOnly;
            }
            set
            {
                _isPreferredProductsOnly = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand CommandRecipeTapped => new Command<Recipe>(param => OnRecipeTapped(param));
        public ICommand CommandCategorySelected => new Command<Category>(param => OnCategorySelected(param));
        public ICommand CommandSearchTapped => new Command(() => IsSearchVisible = !IsSearchVisible);
        public ICommand CommandClearFilter => new Command(() => OnClearFilter());
        public ICommand CommandPreferredProductsChanged => new Command(() => OnFilterPreferredProductsChanged());

        /// <summary>
        /// Time of the last successful first-page load of each list. These properties raise no
        /// change notification; OnViewAppearing uses them to decide whether to reload.
        /// </summary>
        private DateTimeOffset? _lastForceRefresh_Recent;
        public DateTimeOffset? LastForceRefresh_Recent
        {
            get
            {
                return _lastForceRefresh_Recent;
            }
            set
            {
                _lastForceRefresh_Recent = value;
            }
        }

        private DateTimeOffset? _lastForceRefresh_Popular;
        public DateTimeOffset? LastForceRefresh_Popular
        {
            get
            {
                return _lastForceRefresh_Popular;
            }
            set
            {
                _lastForceRefresh_Popular = value;
            }
        }

        private DateTimeOffset? _lastForceRefresh_Favorites;
        public DateTimeOffset? LastForceRefresh_Favorites
        {
            get
            {
                return _lastForceRefresh_Favorites;
            }
            set
            {
                _lastForceRefresh_Favorites = value;
            }
        }

        private DateTimeOffset? _lastForceRefresh_New;
        public DateTimeOffset? LastForceRefresh_New
        {
            get
            {
                return _lastForceRefresh_New;
            }
            set
            {
                _lastForceRefresh_New = value;
            }
        }

        /// <summary>
        /// No property here checks the value. It is set only to -1 or
        /// DefaultRemainingItemsThreshold.
        /// </summary>
        public int RemainingItemsThreshold_Recent
        {
            get
            {
                return _remainingItemsThreshold_Recent;
            }
            set
            {
                _remainingItemsThreshold_Recent = value;
                OnPropertyChanged();
            }
        }

        public int RemainingItemsThreshold_Popular
        {
            get
            {
                return _remainingItemsThreshold_Popular;
            }
            set
            {
                _remainingItemsThreshold_Popular = value;
                OnPropertyChanged();
            }
        }

        public int RemainingItemsThreshold_Favorites
        {
            get
            {
                return _remainingItemsThreshold_Favorites;
            }
            set
            {
                _remainingItemsThreshold_Favorites = value;
                OnPropertyChanged();
            }
        }

        public int RemainingItemsThreshold_New
        {
            get
            {
                return _remainingItemsThreshold_New;
            }
            set
            {
                _remainingItemsThreshold_New = value;
                OnPropertyChanged();
            }
        }

        public ICommand CommandLoadMore_Recent
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Example: a first page of 7 recipes is below DefaultTake, so no further
                        // page is requested. With 10 recipes the next request uses skip 10.
                        if (RecipesRecent == null || RecipesRecent.Count < DefaultTake)
                            return;

                        LoadDataSource_Recent(cleanAll: false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }

        public ICommand CommandLoadMore_Favorites
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (RecipesFavorites == null || RecipesFavorites.Count < DefaultTake)
                            return;

                        LoadDataSource_Favorites(cleanAll: false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }

        public ICommand CommandLoadMore_Popular
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (RecipesPopular == null || RecipesPopular.Count < DefaultTake)
                            return;

                        LoadDataSource_Popular(cleanAll: false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }

        public ICommand CommandLoadMore_New
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (RecipesNew == null || RecipesNew.Count < DefaultTake)
                            return;

                        LoadDataSource_New(cleanAll: false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }

        /// <summary>
        /// Goes through LoadDataSources, so any in-flight page request for the old state is
        /// discarded.
        /// </summary>
        public ICommand CommandPullToRefresh => new Command(() => LoadDataSources());

        /// <summary>
        /// Each list's finally block sets it to false, so the first list to finish ends the refresh
        /// indicator.
        /// </summary>
        public bool IsRefreshingData
        {
            get
            {
                return _isRefreshingData;
            }
            set
            {
                _isRefreshingData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from the settings service on every access, with no change notification.
        /// </summary>
        public bool IsGuestUser => App.SettingsService.IsGuestUser;

        #endregion

        #region Overrides

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                // Example: a list loaded at 10:00 is left as it is at 10:59 and reloaded at 11:01.
                // A list still loading is skipped by its own IsLoading check. These calls neither
                // reset thresholds nor raise _reloads.
                if (!LastForceRefresh_Recent.HasValue || LastForceRefresh_Recent.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Recent(cleanAll: true);

                if (!LastForceRefresh_Popular.HasValue || LastForceRefresh_Popular.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Popular(cleanAll: true);

                if (!LastForceRefresh_Favorites.HasValue || LastForceRefresh_Favorites.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_Favorites(cleanAll: true);

                if (!LastForceRefresh_New.HasValue || LastForceRefresh_New.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadDataSource_New(cleanAll: true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();
                // Hides the search panel so the page does not open with it shown next time.
                IsSearchVisible = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Clears the paging thresholds and loading flags before reloading every list from the
        /// start. Clearing the flags lets the new loads start even while earlier requests are still
        /// pending. A pending callback started before this reload discards its result.
        /// </summary>
        private void LoadDataSources()
        {
            try
            {
                #region Reset

                // Paging is switched off until each new first page arrives and sets it again.
                RemainingItemsThreshold_Favorites = -1;
                RemainingItemsThreshold_New = -1;
                RemainingItemsThreshold_Popular = -1;
                RemainingItemsThreshold_Recent = -1;
                IsLoading_Favorites = false;
                IsLoading_New = false;
                IsLoading_Popular = false;
                IsLoading_Recent = false;
                // Raised before the four loads below, so they capture the new generation and
                // earlier callbacks do not match it.
                _reloads++;

                #endregion

                LoadDataSource_Recent(cleanAll: true);
                LoadDataSource_Popular(cleanAll: true);
                LoadDataSource_Favorites(cleanAll: true);
                LoadDataSource_New(cleanAll: true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Fetches one page of recently viewed recipes. With cleanAll true, or before any list
        /// exists, skip is 0 and the result replaces the list; otherwise skip is the current count
        /// and the page is merged in.
        /// </summary>
        private void LoadDataSource_Recent(bool cleanAll)
        {
            // A second call while a page is pending is ignored rather than queued.
            if (this.IsLoading_Recent || App.SettingsService.IsGuestUser)
                return;

            try
            {
                this.IsLoading_Recent = true;

                // skip and reload are captured by the callback, which uses them to tell a first
                // page from an appended one and to detect a reset.
                int skip = 0, reload = _reloads;
                if (!cleanAll && RecipesRecent != null)
                    skip = RecipesRecent.Count;

                // The continuation runs on a pool thread, so all work on bound properties is
                // marshalled to the main thread below.
                this.RecipeService.GetRange(Recipe_GetRange_Type.RecentlyViewed, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A callback of a request started before a reset by LoadDataSources is
                        // dropped rather than applied.
                        if (!this.IsLoading_Recent || reload != _reloads)
                            return;

                        try
                        {
                            // A faulted request throws here on Result and goes to the catch, and
                            // the finally still clears the loading flags.
                            if (task.Result != null)
                            {
                                // skip 0 also covers a load-more call made while the list was
                                // still null.
                                if (skip == 0)
                                {
                                    this.RecipesRecent = new ObservableCollection<Recipe>(task.Result);
                                    LastForceRefresh_Recent = DateTimeOffset.Now;
                                    // Example: 10 items are above 3, so paging is enabled at 3; 2
                                    // items leave it at -1.
                                    if (this.RecipesRecent.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Recent = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    // Only an empty page stops paging. A short, non-empty page
                                    // leaves the threshold unchanged.
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Recent = -1;

                                    // Items go through AddOrReplace one at a time, so every added
                                    // item raises its own collection change.
                                    foreach (var item in task.Result)
                                    {
                                        this.RecipesRecent.AddOrReplace(item);
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                        finally
                        {
                            // Runs only for a callback that passed the generation check. A dropped
                            // callback leaves both flags to the load that replaced it.
                            this.IsLoading_Recent = false;
                            this.IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Recent, for popular recipes. It has no guest-user check, so
        /// guests also see this list.
        /// </summary>
        private void LoadDataSource_Popular(bool cleanAll)
        {
            if (this.IsLoading_Popular) return;

            try
            {
                this.IsLoading_Popular = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && RecipesPopular != null)
                    skip = RecipesPopular.Count;

                this.RecipeService.GetRange(Recipe_GetRange_Type.Popular, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A result from before a reset is dropped without touching the flags.
                        if (!this.IsLoading_Popular || reload != _reloads)
                            return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    this.RecipesPopular = new ObservableCollection<Recipe>(task.Result);
                                    LastForceRefresh_Popular = DateTimeOffset.Now;
                                    if (this.RecipesPopular.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Popular = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    // An empty appended page sets the threshold back to -1.
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Popular = -1;

                                    foreach (var item in task.Result)
                                    {
                                        this.RecipesPopular.AddOrReplace(item);
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                        finally
                        {
                            this.IsLoading_Popular = false;
                            this.IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Recent, for favorites. A guest user never gets this list, so
        /// it stays null for them.
        /// </summary>
        private void LoadDataSource_Favorites(bool cleanAll)
        {
            if (this.IsLoading_Favorites || App.SettingsService.IsGuestUser)
                return;

            try
            {
                this.IsLoading_Favorites = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && RecipesFavorites != null)
                    skip = RecipesFavorites.Count;

                this.RecipeService.GetRange(Recipe_GetRange_Type.Favorites, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The same generation check guards favorites.
                        if (!this.IsLoading_Favorites || reload != _reloads)
                            return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    this.RecipesFavorites = new ObservableCollection<Recipe>(task.Result);
                                    LastForceRefresh_Favorites = DateTimeOffset.Now;
                                    if (this.RecipesFavorites.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_Favorites = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    // An empty page marks favorites as finished.
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_Favorites = -1;

                                    foreach (var item in task.Result)
                                    {
                                        this.RecipesFavorites.AddOrReplace(item);
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                        finally
                        {
                            this.IsLoading_Favorites = false;
                            this.IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadDataSource_Popular, for new recipes, and it is also requested for guest
        /// users.
        /// </summary>
        private void LoadDataSource_New(bool cleanAll)
        {
            if (this.IsLoading_New) return;

            try
            {
                this.IsLoading_New = true;

                int skip = 0, reload = _reloads;
                if (!cleanAll && RecipesNew != null)
                    skip = RecipesNew.Count;

                this.RecipeService.GetRange(Recipe_GetRange_Type.New, SelectedCategory, IsPreferredProductsOnly, skip).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The same generation check guards the new recipes list.
                        if (!this.IsLoading_New || reload != _reloads)
                            return;

                        try
                        {
                            if (task.Result != null)
                            {
                                if (skip == 0)
                                {
                                    this.RecipesNew = new ObservableCollection<Recipe>(task.Result);
                                    LastForceRefresh_New = DateTimeOffset.Now;
                                    if (this.RecipesNew.Count > DefaultRemainingItemsThreshold)
                                        RemainingItemsThreshold_New = DefaultRemainingItemsThreshold;
                                }
                                else
                                {
                                    // An empty page marks the new recipes list as finished.
                                    if (task.Result.Count == 0)
                                        RemainingItemsThreshold_New = -1;

                                    foreach (var item in task.Result)
                                    {
                                        this.RecipesNew.AddOrReplace(item);
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.HandleException(ex);
                        }
                        finally
                        {
                            this.IsLoading_New = false;
                            this.IsRefreshingData = false;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #region Events
        /// <summary>
        /// Fetches the live recipe before navigating, so the detail page receives current data
        /// rather than the list copy. IsBusy is not set here, so the check does not block a second
        /// tap while the first is still loading.
        /// </summary>
        private async void OnRecipeTapped(Recipe param)
        {
            if (IsBusy) return;
            try
            {
                IsLoading = true;

                // If this fetch throws, the handler runs and no navigation happens.
                var liveItem = await this.RecipeService.GetItemLiveAsync(param.RecipeID);

                await NavigateToAsync<RecipesDetailViewModel>(liveItem);
                // Tracked only after navigation has completed without an exception.
                Functions.Analytics_TrackEvent("Recipe", null);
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
        /// The order matters: SelectedCategory must be set before LoadDataSources, because each
        /// load reads it when building its request.
        /// </summary>
        public void OnCategorySelected(Category param)
        {
            try
            {
                SelectedCategory = param;
                IsSearchVisible = false;
                // Clearing the text rebuilds CategorySource from the whole AllCategories list for
                // the next time search is opened.
                SearchText = string.Empty;
                LoadDataSources();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Unlike OnCategorySelected, this leaves SearchText and the search panel as they are.
        /// </summary>
        private void OnClearFilter()
        {
            try
            {
                SelectedCategory = null;
                LoadDataSources();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Does the same as CommandSearchTapped.
        /// </summary>
        public void OnSearchTapped()
        {
            IsSearchVisible = !IsSearchVisible;
        }

        /// <summary>
        /// Runs after the switch has already changed IsPreferredProductsOnly; it reacts to the new
        /// value.
        /// </summary>
        private async void OnFilterPreferredProductsChanged()
        {
            try
            {
                if (App.SettingsService.IsGuestUser)
                {
                    // A guest turning the switch off does nothing, and no reload is made.
                    if (IsPreferredProductsOnly)
                    {
                        // Reset before the dialog, so the switch shows off while the guest is
                        // asked. Declining leaves it off.
                        IsPreferredProductsOnly = false;

                        bool confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "",
                            Translator.Translate("Yes"), Translator.Translate("No"));
                        if (confirmCreateAccount)
                        {
                            await NavigateToAsync<SignUpViewModel>();
                            Functions.Analytics_TrackEvent("SignUp_1_Profile", null);
                        }
                    }
                }
                else
                    LoadDataSources();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
        #endregion
    }
}
