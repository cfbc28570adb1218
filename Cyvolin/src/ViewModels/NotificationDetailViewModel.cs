/*
 * Shows one notification and marks it read. InitializeAsync accepts either the notification object
 * or its integer ID; the ID path fetches the item with GetItemLiveAsync and then goes through the
 * same ReadNotification step. Both helpers are async void and start without being awaited, so
 * InitializeAsync returns before loading or marking finishes. The action command maps the
 * notification's transaction type to a destination page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Forms;
using Enumerations = Cyvolin.Enumerations;

namespace Cyvolin.ViewModels
{
    public class NotificationDetailViewModel : ViewModelBase
    {
        #region Private Properties

        private FSMNotification_Mobile _notification;

        #endregion

        #region Public Properties

        public FSMNotification_Mobile Notification
        {
            get => _notification;
            set
            {
                _notification = value;
                OnPropertyChanged("Notification");
            }
        }

        public ICommand CommandNotificationAction => new Command(() => OnActionTapped());


        #endregion

        #region Contructor

        public NotificationDetailViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                Notification = null;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        #endregion

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // The two type tests exclude each other; any other data leaves Notification null.
                if (navigationData is FSMNotification_Mobile notification)
                    ReadNotification(notification);

                if (navigationData is int fsmNotificationID)
                    LoadNotificationDetail(fsmNotificationID);

                return base.InitializeAsync(navigationData);
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        /// <summary>
        /// The server is asked to mark the detail record read only when IsRead is false. The local
        /// IsRead and DateRead change only after the call reports success, so a failed call leaves
        /// the item shown as unread.
        /// </summary>
        private async void ReadNotification(FSMNotification_Mobile notification)
        {
            try
            {
                Notification = notification;

                if (Notification.IsRead == false)
                {
                    IFSMNotificationService fsmNotificationService = ViewModelLocator.Resolve<IFSMNotificationService>();

                    bool success = await fsmNotificationService.UpdateReadLiveAsync(notification.FSMNotificationDetailID);
                    if (success)
                    {
                        Notification.IsRead = true;
                        // DateRead takes the device's current time with its offset, not a value
                        // from the server.
                        Notification.DateRead = DateTimeOffset.Now;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        private async void LoadNotificationDetail(int fsmNotificationID)
        {
            try
            {
                IsLoading = true;

                IFSMNotificationService fsmNotificationService = ViewModelLocator.Resolve<IFSMNotificationService>();

                FSMNotification_Mobile notification = await fsmNotificationService.GetItemLiveAsync(fsmNotificationID);
                if (notification != null)
                {
                    Notification = notification;

                    // ReadNotification is not awaited, so the finally clears IsLoading while the
                    // read update may still be pending.
                    ReadNotification(Notification);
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

        private async void OnActionTapped()
        {
            // The tap is ignored while busy, before a notification is set, or when the
            // notification carries no transaction type.
            if (IsBusy == true || Notification == null || Notification.SystemTransactionTypeID.HasValue == false)
                return;

            try
            {
                IsLoading = true;

                // The stored integer is cast to SystemTransactionType; a value that matches none
                // of the cases does nothing.
                switch ((Enumerations.SystemTransactionType)Notification.SystemTransactionTypeID.Value)
                {
                    case Enumerations.SystemTransactionType.BeautyTip:
                        await NavigateToAsync<BeautyTipsViewModel>();
                        break;

                    case Enumerations.SystemTransactionType.Recipe:
                        await NavigateToAsync<RecipesViewModel>();
                        break;

                    case Enumerations.SystemTransactionType.Event:
                        // With an ItemID, the detail page gets an Event that carries only EventID;
                        // without one, the event list opens.
                        if (Notification.ItemID.HasValue)
                            await NavigateToAsync<EventDetailViewModel>(new Models.Event { EventID = Notification.ItemID.Value });
                        else
                            await NavigateToAsync<EventViewModel>();
                        break;

                    case Enumerations.SystemTransactionType.Product:
                        await NavigateToAsync<FeaturedProductViewModel>();
                        break;

                    case Enumerations.SystemTransactionType.GiftItem:
                        await NavigateToAsync<GiftItemViewModel>();
                        break;

                    case Enumerations.SystemTransactionType.Promo:
                        await NavigateToAsync<PromoViewModel>();
                        break;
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
    }
}
