/*
 * Shows one gift item fetched by its ID, with its image media shown either as a single image or as
 * a carousel, and a contact action that guests are asked to trade for sign-up. InitializeAsync
 * starts LoadGiftItem without waiting for it. The GiftItemImageSource setter then derives
 * IsCarouselVisible and SingleImage from however many images were loaded.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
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
    public class GiftItemDetailViewModel : ViewModelBase
    {
        #region Attributes

        private GiftItem _giftItem;
        private System.Collections.ObjectModel.ObservableCollection<GiftItemMedia> _giftItemImageSource;
        private IGiftItemService GiftItemService;
        private bool _isCarouselVisible;
        private GiftItemMedia _singleImage;

        #endregion

        #region Properties

        public GiftItem GiftItem {

            get { return _giftItem; }
            set
            {
                _giftItem = value;
                OnPropertyChanged("GiftItem");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<GiftItemMedia> GiftItemImageSource
        {
            get { return _giftItemImageSource; }
            set
            {
                _giftItemImageSource = value;
                OnPropertyChanged("GiftItemImageSource");
                // The display mode follows the image count: none or null hides both, one sets
                // SingleImage, and two or more show the carousel. Both are reset first so that no
                // earlier state survives a shorter list.
                IsCarouselVisible = false;
                SingleImage = null;
                if (value != null && value.Count > 0)
                {
                    if (value.Count == 1) SingleImage = value[0];
                    else IsCarouselVisible = true;
                }
            }
        }

        public bool IsCarouselVisible
        {
            get { return _isCarouselVisible; }
            set
            {
                _isCarouselVisible = value;
                OnPropertyChanged("IsCarouselVisible");
            }
        }

        public GiftItemMedia SingleImage
        {
            get { return _singleImage; }
            set
            {
                _singleImage = value;
                OnPropertyChanged("SingleImage");
            }
        }

        public ICommand CommandContactUsTapped => new Command(() => OnContactUsTapped());

        #endregion

        #region Constructor

        public GiftItemDetailViewModel(INavigationService navigationService, IGiftItemService giftItemService) 
            : base(navigationService)
        {
            GiftItemService = giftItemService;
            // An empty starting collection leaves both the carousel and the single image hidden
            // until an item loads.
            GiftItemImageSource = new System.Collections.ObjectModel.ObservableCollection<GiftItemMedia>();
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only a GiftItem passed as navigation data triggers a load, and only its
                // GiftItemID is used; the item is fetched again instead of being shown from the
                // passed object.
                if (navigationData is GiftItem giftItem)
                {
                    // Not awaited, so base initialization continues while the fetch runs.
                    LoadGiftItem(giftItem.GiftItemID);
                }
                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); throw ex; }
        }

        private async void LoadGiftItem(int giftItemID)
        {
            try
            {
                // Clears the previous item and its images first, so nothing from an earlier item
                // is shown while the fetch is pending.
                GiftItem = null;
                GiftItemImageSource = null;
                IsLoading = true;

                GiftItem = await GiftItemService.GetItemLiveAsync(giftItemID);
                if (GiftItem != null && GiftItem.GiftItemMedias != null)
                {
                    // Keeps only media whose type is Image; a null type becomes 0 through
                    // GetValueOrDefault before it is compared with the enumeration value.
                    var images = GiftItem.GiftItemMedias.Where(x => x.SystemMediaTypeID.GetValueOrDefault() == (int)Enumerations.SystemMediaType.Image).ToList();

                    GiftItemImageSource = new System.Collections.ObjectModel.ObservableCollection<GiftItemMedia>(images);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally
            { IsLoading = false; }
        }

        private async void OnContactUsTapped()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // Guests are asked to create an account instead; signed-in users go to the contact
                // page with the loaded GiftItem as navigation data.
                if (App.SettingsService.IsGuestUser)
                {
                    var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));
                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                }
                else await NavigateToAsync<ContactUsViewModel>(GiftItem);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }
            finally { IsBusy = false; }
        }

        #endregion
    }
}
