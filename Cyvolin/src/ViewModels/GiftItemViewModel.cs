/*
 * Lists gift items page by page from the service, with pull-to-refresh, load-more and navigation
 * to the detail view. LoadGiftItems is the only fetch path. Skip carries the offset between calls
 * and is reset to zero for a full reload, so Skip == 0 decides whether the list is replaced or
 * extended. IsBusy serializes loads and taps, and a request that arrives while another is running
 * is dropped.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class GiftItemViewModel : ViewModelBase
    {
        #region Attributes

        private ObservableCollection<GiftItem> _giftitems;
        private IGiftItemService GiftItemService;
        private bool _isRefreshingData;
        private int _remainingItemsThreshold;
        private bool _isLoadingGiftItems;
        #endregion

        #region Properties

        public ObservableCollection<GiftItem> GiftItems
        {
            get { return _giftitems; }
            set
            {
                _giftitems = value;
                OnPropertyChanged("GiftItems");
            }
        }

        /// <summary>
        /// Offset for the next page; after each successful fetch it equals the item count, so 30
        /// loaded items give a Skip of 30.
        /// </summary>
        public int Skip { get; set; }

        public ICommand CommandGiftItemTapped => new Command<GiftItem>((param) => OnGiftItemTapped(param));
        public ICommand CommandPullToRefresh => new Command(() => LoadGiftItems(true));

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
        /// Time the list was last replaced; OnViewAppearing reloads when it is null or more than an
        /// hour old.
        /// </summary>
        public DateTimeOffset? LastForceRefresh { get; set; }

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
        public const int DefaultTake = 30;

        public ICommand CommandLoadMore
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Load-more asks for another page only after at least one full page of
                        // DefaultTake items is shown.
                        if (GiftItems == null || GiftItems.Count < DefaultTake)
                            return;
                        LoadGiftItems(false);
                    }
                    catch (Exception e) { ExceptionHandler.HandleException(e); }
                });
            }
        }


        public bool IsLoadingGiftItems
        {
            get { return _isLoadingGiftItems; }
            set
            {
                _isLoadingGiftItems = value;
                OnPropertyChanged("IsLoadingGiftItems");
            }
        }
        #endregion

        #region Constructor

        public GiftItemViewModel(INavigationService navigationService, IGiftItemService giftitemService) : base(navigationService)
        {
            try
            {
                // Paging stays off until a first page comes back with more than
                // DefaultRemainingItemsThreshold items.
                RemainingItemsThreshold = -1;
                GiftItemService = giftitemService;
                GiftItems = new ObservableCollection<GiftItem>();
                Skip = 0;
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
                base.OnViewAppearing();
                // Unlike pull-to-refresh, appearing keeps the current list if it was loaded within
                // the last hour, even when that list is empty.
                if (LastForceRefresh == null || ((DateTimeOffset)LastForceRefresh).AddHours(1) < DateTimeOffset.Now)
                    LoadGiftItems(true);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
        }

        private async void LoadGiftItems(bool cleanAll)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                IsLoadingGiftItems = true;
                if (cleanAll)
                {
                    // A full reload restarts at offset zero and switches paging off until the new
                    // first page is checked.
                    Skip = 0;
                    RemainingItemsThreshold = -1;
                }
                
                var liveGiftItems = await GiftItemService.GetItemsLiveAsync_List(Skip);
                if (liveGiftItems != null)
                {
                    // Skip == 0 covers both a full reload and the very first load, and both
                    // replace the whole collection.
                    if (Skip == 0)
                    {
                        GiftItems = new ObservableCollection<GiftItem>(liveGiftItems);
                        LastForceRefresh = DateTimeOffset.Now;
                        // Paging turns on when the first page has more than five items; 30 items
                        // set the threshold to 5, while 4 items leave it at -1.
                        if (GiftItems.Count > DefaultRemainingItemsThreshold)
                            RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    else
                    {
                        // Paging stops only when a page comes back empty; a short page that is not
                        // empty leaves it on.
                        if (liveGiftItems.Count == 0)
                            RemainingItemsThreshold = -1;
                        foreach (var item in liveGiftItems)
                            GiftItems.AddOrReplace(item);
                    }
                    // Read from the collection after the merge, so the next request starts after
                    // every item now shown.
                    Skip = GiftItems.Count;
                }

            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally 
            {
                IsBusy = false;
                IsRefreshingData = false;
                IsLoadingGiftItems = false;
            }
        }

        private async void OnGiftItemTapped(GiftItem param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                // The whole GiftItem is the navigation data;
                // GiftItemDetailViewModel.InitializeAsync reads its GiftItemID and loads the item
                // again.
                await NavigateToAsync<GiftItemDetailViewModel>(param);
                Functions.Analytics_TrackEvent("GiftItem");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally { IsBusy = false; }
        }

        #endregion
    }
}
