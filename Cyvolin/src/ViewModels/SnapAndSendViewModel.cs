/*
 * Lets the user attach a photo to a SnapAndSend item and upload it. InitializeAsync takes the item
 * from navigation data. The take-picture command fills the item's PictureBytes and timestamps from
 * the camera or the gallery. The accept command sends the item through ISnapAndSendService and
 * navigates back with it. Both commands work on the same SnapAndSend instance, so InitializeAsync
 * must have supplied one first.
 */
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Models;
using Cyvolin.Services;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class SnapAndSendViewModel : JalteTo.Mobile.Core.Base.ViewModelBase
    {
        public readonly ISnapAndSendService SnapAndSendService;

        public SnapAndSend SnapAndSend
        {
            get { return _cameraPicture; }
            set { _cameraPicture = value; OnPropertyChanged("SnapAndSend"); }
        }

        private SnapAndSend _cameraPicture;

        public SnapAndSendViewModel(INavigationService navigationService, ISnapAndSendService cameraPictureService) : base(navigationService)
        {
            SnapAndSendService = cameraPictureService;
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Only a SnapAndSend payload replaces the item. Any other navigation data leaves
                // the previous item in place, and it persists because this view model is
                // registered as a singleton.
                if (navigationData is SnapAndSend cameraPicture)
                {
                    SnapAndSend = cameraPicture;
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        async void TakePictureAsync()
        {
            try
            {
                List<string> buttons = new List<string>
                {
                    Translator.Translate("TakePicture"),
                    Translator.Translate("PictureGallery")
                };   

                var result = await MessageDialog.ActionSheetAsync(Translator.Translate("UpdateProfilePicture"), Translator.Translate("Cancel"), "", buttons.ToArray());

                // The chosen label is compared with freshly translated strings, so the buttons and
                // these comparisons must use the same translation keys. Cancelling, or any other
                // choice, leaves byteArray null and changes nothing.
                if (result != null)
                {
                    byte[] byteArray = null;
                    if (result == Translator.Translate("TakePicture")) byteArray = await MediaFunctions.TakePhotoAsync(CameraDevice.Rear, true);
                    else if (result == Translator.Translate("PictureGallery")) byteArray = await MediaFunctions.PickPhotoAsync();

                    if (byteArray != null)
                    {
                        // Writes into the existing item; if InitializeAsync never set one, the
                        // null reference exception lands in the catch below.
                        SnapAndSend.CreatedDate = DateTimeOffset.Now;
                        SnapAndSend.CreatedDateOffline = DateTimeOffset.Now;
                        SnapAndSend.PictureBytes = byteArray;
                    }
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        async void AcceptPictureAsync()
        {
            // Ignores repeated taps while an upload is running; the finally block clears the flag
            // on every exit, including the early return for a missing picture.
            if (IsBusy) return;

            try
            {
                IsBusy = true;
                if (SnapAndSend != null)
                {
                    if (SnapAndSend.PictureBytes == null || SnapAndSend.PictureBytes.Length == 0)
                    {
                        await MessageDialog.ShowAsync(Translator.Translate("PleaseTakeAPictureFirst"), "", "OK");
                        return;
                    }

                    var uploadedSnapAndSend = await SnapAndSendService.InsertOrUpdateItemLiveAsync(SnapAndSend);

                    // A null result from the service leaves the page open with no message.
                    if (uploadedSnapAndSend != null)
                    {
                        await MessageDialog.ShowAsync(Translator.Translate("MSG_SnapAndSendUploaded"), "", "OK");
                        await GoBackAsync(SnapAndSend);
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
            }
        }

        public ICommand CommandAccept => new Command(() => AcceptPictureAsync());

        public ICommand CommandTakePicture => new Command(() => TakePictureAsync());
    }
}
