/*
 * Drives the account removal request form. On each appearance it loads the removal reasons, binds
 * the picked reason's ID into a request object created in the constructor, and on Send checks that
 * a reason is chosen before submitting through the removal request service. A non-null result
 * shows a confirmation, clears the request and navigates back; Discard clears the request and goes
 * back without sending. Because SelectedReason writes into AccountRemovalRequest, the request
 * object has to exist whenever a reason is set. The command handlers pass exceptions to
 * ExceptionHandler, while OnViewAppearing and ValidateData log and rethrow.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class AccountRemovalRequestViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Created in the constructor and set to null after a successful send or a discard; the
        /// SelectedReason setter writes its ReasonID.
        /// </summary>
        private AccountRemovalRequest _accountRemovalRequest;
        private ObservableCollection<Reason> _reasons;
        private Reason _selectedReason;

        /// <summary>
        /// Both services are assigned once in the constructor and are read-only after that.
        /// </summary>
        private readonly IAccountRemovalRequestService AccountRemovalRequestService;
        private readonly IReasonService ReasonService;
        #endregion

        #region Properties

        public AccountRemovalRequest AccountRemovalRequest
        {
            get
            {
                return _accountRemovalRequest;
            }
            set
            {
                _accountRemovalRequest = value;
                OnPropertyChanged(nameof(AccountRemovalRequest));
            }
        }

        public ObservableCollection<Reason> Reasons
        {
            get
            {
                return _reasons;
            }
            set
            {
                _reasons = value;
                OnPropertyChanged(nameof(Reasons));
            }
        }

        public Reason SelectedReason
        {
            get
            {
                return _selectedReason;
            }
            set
            {
                _selectedReason = value;
                OnPropertyChanged(nameof(SelectedReason));
                // Copies only the ID into the request. Clearing the selection to null sets
                // ReasonID to null, which ValidateData then rejects.
                AccountRemovalRequest.ReasonID = value?.ReasonID;
            }
        }

        #endregion

        #region Commands

        public ICommand CommandSend => new Command(() => OnSendTapped());
        public ICommand CommandDiscard => new Command(() => OnDiscardTapped());

        #endregion

        #region Methods
        public AccountRemovalRequestViewModel(INavigationService navigationService,
            IAccountRemovalRequestService accountRemovalRequestService,
            IReasonService reasonService) : base(navigationService)
        {
            try
            {
                AccountRemovalRequestService = accountRemovalRequestService;
                ReasonService = reasonService;

                // Creates a blank request up front so that a reason can be bound to it before
                // anything is sent.
                AccountRemovalRequest = new AccountRemovalRequest();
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
                // Reasons are reloaded on every appearance. LoadReasons is async void, so this
                // call returns before the list arrives, and its errors are handled inside it
                // rather than by the catch here.
                LoadReasons();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void OnSendTapped()
        {
            if (IsBusy)
                return;
            try
            {
                // Only IsLoading is set here, and it is independent of IsBusy, so the IsBusy check
                // above does not block repeated taps.
                IsLoading = true;

                // Validation runs before any network call; an invalid form shows a message and
                // nothing is sent.
                bool dataIsValid = ValidateData();

                if (dataIsValid)
                {

                    AccountRemovalRequest accResult = await AccountRemovalRequestService.InsertOrUpdateItemLiveAsync(AccountRemovalRequest);

                    // A null result is treated as not saved: no dialog is shown, and the form
                    // stays open with its data.
                    if (accResult != null)
                    {
                        string title;
                        string message;

                        message = Translator.Translate("MSG_AccountRemovalRequestCompleted");

                        title = "";

                        await MessageDialog.ShowAsync(message, title, "OK");

                        // The request is cleared only after the dialog is dismissed, and then the
                        // page is popped.
                        AccountRemovalRequest = null;
                        await GoBackAsync();
                    }
                }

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

        private async void OnDiscardTapped()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // Drops the unsent request before leaving the page.
                AccountRemovalRequest = null;
                await GoBackAsync();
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
        /// Returns false and shows a message when no reason ID is set, for example when no reason
        /// was picked. Requiring a reason is the only rule checked.
        /// </summary>
        private bool ValidateData()
        {
            try
            {
                if (AccountRemovalRequest.ReasonID == null)
                {
                    MessageDialog.Show(Translator.Translate("Reason") + " " + Translator.Translate("IsRequired"), "", "OK");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void LoadReasons()
        {
            try
            {
                IsLoading = true;
                // The list is replaced with an empty collection first, so no stale items show
                // while the call runs; a null response leaves it empty.
                Reasons = new ObservableCollection<Reason>();
                // Asks only for reasons of the account removal type.
                List<Reason> reasons = await ReasonService.GetRangeLiveAsync(Enumerations.SystemReasonType.AccountRemovalRequest);

                if (reasons != null)
                    Reasons = new ObservableCollection<Reason>(reasons);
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
