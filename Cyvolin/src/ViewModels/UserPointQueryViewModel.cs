/*
 * Shows the user's point balance and a paged list of point movements, optionally limited to a date
 * range. LoadMovements fetches a page from IUserPointService at an offset equal to the number of
 * items already held. On refresh it replaces the list; when more is requested it merges the page
 * into the list. Each call also starts a separate balance fetch. Changing the filter or either
 * date empties the list, so the next load starts from offset zero, and RemainingItemsThreshold is
 * set to 5 or -1 depending on how many items the last page held.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class UserPointQueryViewModel : ViewModelBase
    {
        private readonly IUserPointService UserPointService;

        private ObservableCollection<UserPointMovement> _userPointMovements;

        public ObservableCollection<UserPointMovement> UserPointMovements
        {
            get { return _userPointMovements; }
            set { _userPointMovements = value; OnPropertyChanged("UserPointMovements"); }
        }

        /// <summary>
        /// Page size assumed by the paging logic: a page of exactly DefaultTake items means more
        /// may follow.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;
        public const int DefaultTake = 50;

        private int _remainingItemsThreshold;
        private bool _isLoadingUserPoints;
        private bool _isRefreshingData;
        private decimal _pointBalance;

        private DateTime _dateFrom;
        private DateTime _dateTo;
        private bool _isDateFiltered;

        public bool IsDateFiltered
        {
            get { return _isDateFiltered; }
            set { _isDateFiltered = value; UserPointMovements = new ObservableCollection<UserPointMovement>(); OnPropertyChanged("IsDateFiltered"); }
        }

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            // Keeps DateFrom no later than DateTo. With DateTo on 1 March, setting DateFrom to 10
            // March also moves DateTo to 10 March; that nested setter sees no conflict, so the two
            // setters do not recurse.
            set { _dateFrom = value; if (value > DateTo) DateTo = value; UserPointMovements = new ObservableCollection<UserPointMovement>(); OnPropertyChanged("DateFrom"); }
        }

        public DateTime DateTo
        {
            get { return _dateTo; }
            set { _dateTo = value; if (value < DateFrom) DateFrom = value; UserPointMovements = new ObservableCollection<UserPointMovement>(); OnPropertyChanged("DateTo"); }
        }

        public ICommand CommandPullToRefresh => new Command(() => LoadMovements(true));

        public bool IsLoadingUserPoints
        {
            get { return _isLoadingUserPoints; }
            set { _isLoadingUserPoints = value; OnPropertyChanged("IsLoadingUserPoints"); }
        }

        public bool IsRefreshingData
        {
            get { return _isRefreshingData; }
            set { _isRefreshingData = value; OnPropertyChanged("IsRefreshingData"); }
        }

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set { _remainingItemsThreshold = value; OnPropertyChanged("RemainingItemsThreshold"); }
        }

        public ICommand CommandLoadMore
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Holding fewer than DefaultTake items means the list never filled a page,
                        // for example 37 after the first load, so there is nothing further to
                        // fetch.
                        if (UserPointMovements == null || UserPointMovements.Count < DefaultTake)
                            return;

                        LoadMovements(false);
                    }
                    catch (Exception ex)
                    {
                        JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
                    }
                });
            }
        }

        public decimal PointBalance
        {
            get { return _pointBalance; }
            set { _pointBalance = value; OnPropertyChanged("PointBalance"); }
        }

        public ICommand CommandScanPoints => new Command(() => OnScanPointsTapped());



        public UserPointQueryViewModel(INavigationService navigationService, IUserPointService userPointService) : base(navigationService)
        {
            UserPointService = userPointService;
            UserPointMovements = new ObservableCollection<UserPointMovement>();
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();
                // Each of these three setters empties the list, so the count check below holds and
                // a full reload runs on every appearance. The range defaults to the last three
                // months but only applies once IsDateFiltered is switched on.
                IsDateFiltered = false;
                DateFrom = DateTime.Now.Date.AddMonths(-3);
                DateTo = DateTime.Now.Date;

                if (PointBalance == 0 || UserPointMovements.Count == 0)
                    LoadMovements(true);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }



        private async void LoadMovements(bool forceRefresh)
        {
            try
            {
                IsBusy = true;
                IsLoadingUserPoints = true;

                var skip = 0;

                // Appending continues from the held count: with 50 items held, the next request
                // skips 50.
                if (!forceRefresh)
                    skip = UserPointMovements.Count;

                // Not awaited, so the balance request runs alongside the movement request and
                // updates PointBalance whenever it finishes.
                LoadPointBalance();

                DateTime? dateFrom = null;
                DateTime? dateTo = null;

                // The date range is sent only while filtering is on; otherwise both bounds stay
                // null.
                if (IsDateFiltered)
                {
                    dateFrom = DateFrom;
                    dateTo = DateTo;
                }

                var result = await UserPointService.GetMovement(dateFrom, dateTo, skip);

                if (result != null)
                {
                    if (forceRefresh)
                    {
                        UserPointMovements = new ObservableCollection<UserPointMovement>(result);
                        // A full first page turns incremental loading on by setting the threshold
                        // to 5; a shorter page leaves the threshold as it was.
                        if (UserPointMovements.Count == DefaultTake) RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    else
                    {
                        // A short follow-up page means the end has been reached, and -1 stops the
                        // list from raising further threshold-triggered loads.
                        if (result.Count < DefaultTake) RemainingItemsThreshold = -1;
                        foreach (UserPointMovement item in result) UserPointMovements.AddOrReplace(item);
                    }
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoadingUserPoints = false;
                // IsRefreshingData is only cleared here, which ends a pull-to-refresh whether the
                // load succeeded or not.
                IsRefreshingData = false;
            }
        }

        private async void LoadPointBalance()
        {
            try
            {
                var pointBalance = await UserPointService.GetBalance();

                if (pointBalance != null)
                    PointBalance = pointBalance.PointBalance;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnScanPointsTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                PermissionStatus permissionResult = await Functions.CheckAndRequestCameraPermission();

                // Navigation happens only with camera permission granted; a refusal just clears
                // IsBusy in the finally block.
                if (permissionResult == PermissionStatus.Granted)
                {
                    await NavigateToAsync<ScanQrCodeViewModel>();
                    await NavigationService.RemoveLastFromBackStackAsync();
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
