/*
 * Drives a featured-products list that pages from a service, filtered by an optional category and
 * a preferred-products flag, with a searchable category picker beside it. LoadDataSources is the
 * one fetch path: commands, page appearing, pull-to-refresh, category changes and the preferred
 * toggle all call it, either to rebuild the list from offset zero or to append the next page.
 * LastForceRefresh and RemainingItemsThreshold are shared between these callers. The first decides
 * when an append must become a full reload, and the second is raised to 5 only while a further
 * page is expected. Categories are fetched once by the constructor and then filtered locally
 * through SearchText.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Cyvolin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class FeaturedProductViewModel : ViewModelBase
    {
        #region Fields

        private IFeaturedProductService FeaturedProductService;
        private IProductService ProductService;
        public readonly IProductOnlineCategoryService ProductOnlineCategoryService;

        //Featured Menu items
        private System.Collections.ObjectModel.ObservableCollection<FeaturedProduct> _featuredProducts;
        private bool _isSearchVisible;
        //Category List
        private System.Collections.ObjectModel.ObservableCollection<ProductOnlineCategory> _categorySource;
        private ProductOnlineCategory _selectedCategory;
        private string _searchText;

        private bool _isRefreshingData;

        #endregion

        #region Properties

        //Featured Menu items
        public System.Collections.ObjectModel.ObservableCollection<FeaturedProduct> FeaturedProducts
        {
            get { return _featuredProducts; }
            set
            {
                _featuredProducts = value;
                OnPropertyChanged("FeaturedProducts");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ProductOnlineCategory> CategorySource
        {
            get { return _categorySource; }
            set
            {
                _categorySource = value;
                OnPropertyChanged("CategorySource");
            }
        }

        /// <summary>
        /// Unfiltered categories sorted by description; the SearchText setter rebuilds
        /// CategorySource from this list instead of editing CategorySource in place.
        /// </summary>
        public List<ProductOnlineCategory> AllCategories { get; set; }

        public bool IsSearchVisible
        {
            get { return _isSearchVisible; }
            set
            {
                _isSearchVisible = value;
                OnPropertyChanged("IsSearchVisible");
            }
        }

        public ProductOnlineCategory SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
                // IsFiltersApplied is computed from SelectedCategory, so its change notification
                // has to be raised here or bound views keep the old value.
                OnPropertyChanged("IsFiltersApplied");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                try
                {
                    // Rebuilds CategorySource on every assignment: an empty collection when no
                    // categories are loaded, the full list for null or empty text, and otherwise a
                    // case-insensitive substring match on Description, e.g. "pa" keeps "Paper" and
                    // "Spare parts".
                    if (AllCategories == null) CategorySource = new System.Collections.ObjectModel.ObservableCollection<ProductOnlineCategory>();
                    else if (string.IsNullOrEmpty(_searchText)) CategorySource = new System.Collections.ObjectModel.ObservableCollection<ProductOnlineCategory>(AllCategories);
                    else CategorySource = new System.Collections.ObjectModel.ObservableCollection<ProductOnlineCategory>(AllCategories.Where(c => c.Description.ToLower().Contains(value.ToLower())));
                }
                catch (Exception ex) { ExceptionHandler.HandleException(ex); }
                // Raised after the try, so the text change still reaches the view even when
                // filtering throws.
                OnPropertyChanged("SearchText");
            }
        }

        public bool IsFiltersApplied => SelectedCategory != null;

        private bool _isPreferredProductsOnly;

        public bool IsPreferredProductsOnly
        {
            get { return _isPreferredProductsOnly; }
            set
            {
                _isPreferredProductsOnly = value;
                OnPropertyChanged("IsPreferredProductsOnly");
            }
        }

        public ICommand CommandFeaturedProductTapped => new Command<FeaturedProduct>((param) => OnFeaturedProductTapped(param));
        public ICommand CommandCategorySelected => new Command<ProductOnlineCategory>((param) => OnCategorySelected(param));
        public ICommand CommandSearchTapped => new Command(()=> IsSearchVisible = !IsSearchVisible);
        public ICommand CommandClearFilter => new Command(() => OnClearFilter());
        public ICommand CommandPreferredProductsChanged => new Command(() => OnFilterPreferredProductsChanged());
        /// <summary>
        /// Pull-to-refresh always restarts from offset zero; LoadDataSources clears
        /// IsRefreshingData when it finishes, whether the fetch succeeds or fails.
        /// </summary>
        public ICommand CommandPullToRefresh => new Command(() => LoadDataSources(true));

        public bool IsRefreshingData
        {
            get { return _isRefreshingData; }
            set 
            {
                _isRefreshingData = value;
                OnPropertyChanged("IsRefreshingData");
            }
        }
        /// <summary>
        /// Time of the last full reload; OnViewAppearing and LoadDataSources both treat a null
        /// value, or one more than an hour old, as needing a rebuild.
        /// </summary>
        public DateTimeOffset? LastForceRefresh { get; set; }

        private int _remainingItemsThreshold;

        /// <summary>
        /// Kept at -1 while no further page is expected, and set to DefaultRemainingItemsThreshold
        /// once a full page of DefaultTake items has come back.
        /// </summary>
        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged("RemainingItemsThreshold");
            }
        }

        public const int DefaultRemainingItemsThreshold = 5;
        /// <summary>
        /// Page size the paging logic compares against; a page shorter than this is taken as the
        /// last one.
        /// </summary>
        public const int DefaultTake = 30;

        public ICommand CommandLoadMore
        {
            get
            {
                // Asks for more only once the list holds at least one full page; with 29 or fewer
                // items the first fetch was already the last page, so nothing is requested.
                return new Command(() =>
                {
                    try
                    {
                        //Because is like a Search Results we need to get atleast default
                        if (FeaturedProducts == null || FeaturedProducts.Count < DefaultTake)
                            return;
                        LoadDataSources(false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }

        #endregion

        #region Constructor

        public FeaturedProductViewModel(INavigationService navigationService, IFeaturedProductService featuredProductService, IProductService productService, IProductOnlineCategoryService productOnlineCategoryService) : base(navigationService)
        {
            try
            {
                // Paging starts switched off and is raised only after a first full page arrives.
                RemainingItemsThreshold = -1;
                FeaturedProductService = featuredProductService;
                ProductService = productService;
                FeaturedProducts = new System.Collections.ObjectModel.ObservableCollection<FeaturedProduct>();

                ProductOnlineCategoryService = productOnlineCategoryService;
                SelectedCategory = null;
                // Assigned while AllCategories is still null, so CategorySource starts as an empty
                // collection; AllCategories then holds an empty list until the background load
                // replaces it.
                SearchText = string.Empty;
                AllCategories = new List<ProductOnlineCategory>();
                IsPreferredProductsOnly = false;
                // Categories load in the background without awaiting; the continuation runs on the
                // main thread and replaces CategorySource when done.
                ProductOnlineCategoryService.GetItemsLiveAsync().ContinueWith(task =>
                {
                    try
                    {
                        // Reading Result on a faulted task throws an AggregateException, which
                        // lands in the catch below; a null result leaves the current categories
                        // unchanged.
                        if (task.Result != null)
                        {
                            //Sort categories by description
                            AllCategories = task.Result.OrderBy(x => x.Description).ToList();
                            // The setter shows them filtered by what was typed so far.
                            SearchText = SearchText;
                        }
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                // Reloads only when the list is empty or older than one hour; otherwise it keeps
                // its items (a load-more is the list's own).
                if (LastForceRefresh == null || DateTimeOffset.Now > ((DateTimeOffset)LastForceRefresh).AddHours(1) || FeaturedProducts == null || FeaturedProducts.Count == 0)
                    LoadDataSources(true);
                // LoadDataSources is async void, so the fetch may still be running when the base
                // handler is called.
                base.OnViewAppearing();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsLoading = false; }
        }

        public override void OnViewDisappearing()
        {
            try
            {
                base.OnViewDisappearing();
                // Closes the category search panel so that it is hidden the next time the page
                // appears.
                IsSearchVisible = false;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        private async void LoadDataSources(bool cleanAll)
        {
            try
            {
                // IsBusy stays true for the whole fetch, and OnFeaturedProductTapped ignores taps
                // until it ends.
                IsBusy = true;
                //Reload everything when the list is empty or older than one hour
                if (!cleanAll
                    && (LastForceRefresh == null
                    || DateTimeOffset.Now > ((DateTimeOffset)LastForceRefresh).AddHours(1)
                    || FeaturedProducts == null
                    || FeaturedProducts.Count == 0))
                    cleanAll = true;
                // A full reload switches paging off until the new first page proves to be full.
                if (cleanAll) RemainingItemsThreshold = -1;

                int skip = 0;
                // For an append, the offset is the current item count; with 30 items already
                // shown, the request starts at 30.
                if (!cleanAll) skip = FeaturedProducts.Count;
                // The category and preferred flag are read at call time, so setting either and
                // then reloading with cleanAll true returns a list for the new filter.
                List<FeaturedProduct> liveFeaturedProducts = await FeaturedProductService.GetItemsLiveAsync_List(SelectedCategory, IsPreferredProductsOnly, skip, false);
                if (liveFeaturedProducts != null)
                {
                    if (cleanAll)
                    {
                        FeaturedProducts = new System.Collections.ObjectModel.ObservableCollection<FeaturedProduct>(liveFeaturedProducts);
                        LastForceRefresh = DateTimeOffset.Now;
                        // Paging is switched on only when exactly DefaultTake items came back;
                        // fewer means the whole result fitted on one page.
                        if (FeaturedProducts.Count == DefaultTake) RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    else
                    {
                        // A short page is the last one, so paging is switched off before its items
                        // are added.
                        if (liveFeaturedProducts.Count < DefaultTake) RemainingItemsThreshold = -1;
                        foreach (var product in liveFeaturedProducts)
                        {
                            FeaturedProducts.AddOrReplace(product);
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
                // Cleared in finally, so the refresh indicator and busy state end after a success,
                // a null result or an exception.
                IsRefreshingData = false;
                IsBusy = false;
            }
        }

        private async void OnFeaturedProductTapped(FeaturedProduct param)
        {
            // Ignores taps while a load or an earlier navigation is running, and ignores items
            // without a product ID.
            if (IsBusy || param == null || param.ProductID == 0)
                return;

            try
            {
                IsBusy = true;
                // Only the ProductID is passed as navigation data; the analytics event is recorded
                // after the navigation completes.
                await NavigateToAsync<ProductViewModel>(param.ProductID);
                Functions.Analytics_TrackEvent("FeaturedProduct");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally { IsBusy = false; }
        }

        public void OnCategorySelected(ProductOnlineCategory param)
        {
            try
            {
                // The category is set before LoadDataSources reads it, and clearing SearchText
                // resets CategorySource to the full list for the next time the search opens.
                SelectedCategory = param;
                IsSearchVisible = false;
                SearchText = string.Empty;
                LoadDataSources(true);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        private void OnClearFilter()
        {
            try
            {
                // Removes only the category; SearchText and the preferred flag are kept.
                SelectedCategory = null;
                LoadDataSources(true);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        /// <summary>
        /// Performs the same toggle as CommandSearchTapped.
        /// </summary>
        public void OnSearchTapped()
        {
            IsSearchVisible = !IsSearchVisible;
        }

        private async void OnFilterPreferredProductsChanged()
        {
            try
            {
                // Guests may not use the preferred filter: switching it on is undone at once and
                // they are offered sign-up, with no reload, while switching it off as a guest does
                // nothing. Signed-in users reload from offset zero with the new flag.
                if (App.SettingsService.IsGuestUser)
                {
                    if (IsPreferredProductsOnly)
                    {
                        IsPreferredProductsOnly = false;
                        var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                        if (confirmCreateAccount)
                        {
                            await NavigateToAsync<SignUpViewModel>();
                            Functions.Analytics_TrackEvent("SignUp_1_Profile");
                        }
                    }
                }
                else { LoadDataSources(true); }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        #endregion
    }
}
