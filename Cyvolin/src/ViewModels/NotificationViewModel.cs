/*
 * Lists inbox notifications in pages of DefaultTake and loads more as the user nears the end.
 * RefreshData either replaces the collection from offset zero or appends the next page at an
 * offset equal to the current count. It also sets RemainingItemsThreshold to turn further
 * load-more requests on or off, depending on whether the last page was full. Selecting an item
 * opens NotificationDetailViewModel with that item, and mark-all-as-read calls the service and
 * then reloads from the start. IsBusy keeps loading and selection from overlapping.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class NotificationViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Example: after a full page of 30 the threshold becomes 5, so the next page is requested
        /// when 5 items remain unseen.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;

        // Page size has to be bigger than remaining items threshold.
        public const int DefaultTake = 30;

        #endregion

        #region Private Properties

        private System.Collections.ObjectModel.ObservableCollection<FSMNotification_Mobile> _fsmNotifications;
        private int _remainingItemsThreshold;
        private bool _isRefreshingNotifications;

        private readonly IFSMNotificationService FSMNotificationService;

        #endregion

        #region Public Properties

        public System.Collections.ObjectModel.ObservableCollection<FSMNotification_Mobile> Notifications
        {
            get => _fsmNotifications;
            set
            {
                _fsmNotifications = value;
                OnPropertyChanged("Notifications");
            }
        }

        public ICommand CommandNotificationSelected => new Command<FSMNotification_Mobile>((FSMNotification_Mobile param) => OnNotificationSelected(param));

        public ICommand CommandRefresh => new Command(() => RefreshData(true));

        /// <summary>
        /// Fewer than DefaultTake items means the first page was short and nothing more exists;
        /// e.g. 18 items returns here, while 30 items requests the page at skip 30.
        /// </summary>
        public ICommand CommandLoadMore => new Command(() =>
        {
            try
            {
                if (Notifications == null || Notifications.Count < DefaultTake)
                    return;

                RefreshData(false);

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        });

        public ICommand CommandMarkAllAsRead => new Command(() => OnMarkAllAsRead());


        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged("RemainingItemsThreshold");
            }
        }

        public bool IsRefreshingNotifications
        {
            get => _isRefreshingNotifications;
            set
            {
                _isRefreshingNotifications = value;
                OnPropertyChanged("IsRefreshingNotifications");
            }
        }

        #endregion

        #region Contructor

        public NotificationViewModel(INavigationService navigationService, IFSMNotificationService fSMNotificationService)
            : base(navigationService)
        {
            try
            {
                FSMNotificationService = fSMNotificationService;

                Notifications = null;
                // Set to -1 so load-more stays off until a first full page arrives.
                RemainingItemsThreshold = -1;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        #endregion

        #region Overrides
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only a true bool starts a load; any other data keeps the current list, which is
                // null before the first load.
                if (navigationData is bool forceRefresh && forceRefresh)
                    RefreshData(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }

            return base.InitializeAsync(navigationData);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: with 30 items shown and forceRefresh false, skip is 30 and the returned page is
        /// merged with AddOrReplace; with forceRefresh true or an empty list, skip is 0 and the
        /// collection is rebuilt from the page.
        /// </summary>
        public async void RefreshData(bool forceRefresh = false)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                int skip = 0;

                if (!forceRefresh && Notifications != null && Notifications.Count != 0)
                    skip = Notifications.Count;

                // Load-more is switched off while the first page is fetched.
                if (skip == 0)
                    RemainingItemsThreshold = -1;

                var page = await FSMNotificationService.GetInboxLiveAsync(skip);

                // A null page leaves the list unchanged; on a fresh load the threshold then stays
                // at -1.
                if (page != null)
                {
                    if (skip == 0)
                        Notifications = new System.Collections.ObjectModel.ObservableCollection<FSMNotification_Mobile>(page);
                    else
                    {
                        foreach (FSMNotification_Mobile item in page)
                            Notifications.AddOrReplace(item);
                    }

                    // A page shorter than DefaultTake is taken as the last one; e.g. 12 items out
                    // of 30 turns paging off.
                    if (page.Count < DefaultTake)
                        RemainingItemsThreshold = -1; // -1 turns off RemainingItemsThresholdReached, so no further page is requested.
                    else
                        RemainingItemsThreshold = DefaultRemainingItemsThreshold; // CommandLoadMore fires when this many items remain unseen.
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Both flags are reset even on an error or a null page, so the pull-to-refresh
                // indicator stops.
                IsBusy = false;
                IsRefreshingNotifications = false;
            }
        }


        private async void OnNotificationSelected(FSMNotification_Mobile param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // The tapped item itself is the navigation data, so the detail page takes the
                // object path instead of fetching by ID.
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

        private async void OnMarkAllAsRead()
        {
            if (IsBusy)
                return;

            try
            {
                IsLoading = true;

                await FSMNotificationService.MarkAllAsRead();

                // IsLoading is cleared before the reload starts; RefreshData is async void and not
                // awaited, so the finally below runs as soon as the reload has begun.
                IsLoading = false;

                RefreshData(true);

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
        #endregion
    }
}
