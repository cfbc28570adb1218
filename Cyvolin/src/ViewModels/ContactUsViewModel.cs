/*
 * Builds a contact message, optionally tied to a product or a gift item, checks it and sends it
 * through the contact service. InitializeAsync picks the starting form from the navigation data;
 * clearing detaches the item, sending checks the content, saves, tells the user and goes back, and
 * discarding goes back without saving. Sending and discarding share IsBusy, so only one of them
 * runs at a time.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class ContactUsViewModel : ViewModelBase
    {
        #region Properties

        private ContactUs _contactUs;
        /// <summary>
        /// Saves the finished message.
        /// </summary>
        private readonly IContactUsService ContactUsService;

        public ContactUs ContactUs
        {
            get { return _contactUs; }
            set
            {
                _contactUs = value;
                OnPropertyChanged("ContactUs");
            }
        }

        public ICommand CommandClearProduct
        {
            get { return new Command(() => OnClearProductTapped()); }
        }

        public ICommand CommandSend
        {
            get { return new Command(() => OnSendTapped()); }
        }

        public ICommand CommandDiscard
        {
            get { return new Command(() => OnDiscardTapped()); }
        }

        #endregion

        public ContactUsViewModel(INavigationService navigationService, IContactUsService contactUsService) 
            : base(navigationService)
        {
            try
            {
                ContactUsService = contactUsService;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Blank form for any navigation data that is neither a Product nor a GiftItem,
                // null included.
                ContactUs = new ContactUs();
               
                Product product = navigationData as Product;
                if (product != null)
                {
                    // A product fills ProductID and the description; GiftItemID stays unset.
                    ContactUs = new ContactUs
                    {
                        ProductID = product.ProductID,
                        ItemDescription = product.Name,
                    };
                }

                GiftItem gift = navigationData as GiftItem;
                if (gift != null)
                {
                    // A gift item fills GiftItemID and the description; ProductID stays unset.
                    ContactUs = new ContactUs
                    {
                        GiftItemID = gift.GiftItemID,
                        ItemDescription = gift.Name,
                    };
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        void OnClearProductTapped()
        {
            try
            {
                // Both links and the description are cleared, so the message goes out without an
                // item.
                ContactUs.ProductID = null;
                ContactUs.GiftItemID = null;
                ContactUs.ItemDescription = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void OnSendTapped()
        {
            // A second tap while a send is running is ignored.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                IsLoading = true;

                // Content must hold more than whitespace; no Content at all counts as empty.
                if ((ContactUs.Content ?? "").Trim().Length == 0)
                {
                    MessageDialog.Show($"{Translator.Translate("Content")} {Translator.Translate("IsRequired")}", Translator.Translate("Invalid"), "OK");
                    // This early return still passes through finally, which clears IsBusy and
                    // IsLoading.
                    return;
                }

                var result = await ContactUsService.InsertOrUpdateItemLiveAsync(ContactUs);
                if (result != null)
                {
                    // The translated message's "{0}" placeholder is replaced by the user's
                    // nickname from settings.
                    var message = Translator.Translate("MSG_ContactUsCompleted").Replace("{0}", App.SettingsService.Nickname);
                    await MessageDialog.ShowAsync(message, "", "OK");

                    // The form is dropped only after a non-null result; a null result keeps it and
                    // stays on the page.
                    ContactUs = null;
                    await GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
            }
        }

        async void OnDiscardTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // Discarding drops the form without calling the service.
                ContactUs = null;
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
    }
}
