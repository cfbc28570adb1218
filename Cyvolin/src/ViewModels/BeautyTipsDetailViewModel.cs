/*
 * Runs the beauty tip detail page. InitializeAsync takes either a BeautyTip, which it stores along
 * with one product entry per Product_GUID gathered from all its steps, or a UserCommentCount,
 * which it adds to the stored tip's comment total. Bound commands then handle taps: media opens an
 * image modal, a browser or an external app, like toggles the user's reaction through the reaction
 * service and adjusts the tip's counters locally, comment and camera open modals keyed by the
 * tip's ID, and product taps open a product page. All six tap handlers share the IsBusy flag so
 * only one runs at a time, and guests are offered sign-up instead of liking, commenting or sending
 * pictures.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using JalteTo.Mobile.Core.Base;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// The view state lives in the BeautyTip property; the command handlers below read its ID and
    /// name and write back its like counters.
    /// </summary>
    public class BeautyTipsDetailViewModel : ViewModelBase
    {
        #region Public Properties
        private BeautyTip _beautyTip;
        public BeautyTip BeautyTip
        {
            get { return _beautyTip; }
            set { _beautyTip = value; OnPropertyChanged(nameof(BeautyTip)); }
        }
        /// <summary>
        /// Filled by InitializeAsync with one entry per distinct Product_GUID across every step of
        /// the tip.
        /// </summary>
        private ObservableCollection<BeautyTipProduct> _beautyTipProducts;
        public ObservableCollection<BeautyTipProduct> BeautyTipProducts
        {
            get { return _beautyTipProducts; }
            set { _beautyTipProducts = value; OnPropertyChanged(nameof(BeautyTipProducts)); }
        }
        private ObservableCollection<UserComment> _comments;
        public ObservableCollection<UserComment> Comments
        {
            get { return _comments; }
            set { _comments = value; OnPropertyChanged(nameof(Comments)); }
        }
        /// <summary>
        /// These properties are expression-bodied, so each read builds a new Command instance that
        /// forwards to the matching handler.
        /// </summary>
        public ICommand CommandMediaTapped => new Command<BeautyTipMedia>(param => OnBeautyTipMediaTapped(param));
        public ICommand CommandLikeTapped => new Command(() => OnLikeTapped());
        public ICommand CommandCommentTapped => new Command(() => OnCommentTapped());
        public ICommand CommandCameraTapped => new Command(() => OnCameraTapped());
        /// <summary>
        /// Two product commands exist: this one passes a string straight through, the next takes a
        /// BeautyTipProduct and passes its Product_Name. Overload resolution picks the handler by
        /// the lambda's parameter type.
        /// </summary>
        public ICommand CommandProductTapped => new Command<string>(param => OnProductTapped(param));
        public ICommand CommandBeautyTipProductTapped => new Command<BeautyTipProduct>(param => OnProductTapped(param));
        public readonly IUserReactionService LikeService;
        public readonly ISnapAndSendService SnapAndSendService;
        #endregion


        #region Constructors
        /// <summary>
        /// Only stores the injected services; any exception here goes to
        /// ExceptionHandler.HandleException rather than escaping the constructor.
        /// </summary>
        public BeautyTipsDetailViewModel(INavigationService navigationService, IUserReactionService likeService, ISnapAndSendService cameraPictureService) : base(navigationService)
        {
            try
            {
                LikeService = likeService;
                SnapAndSendService = cameraPictureService;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Shows the given hashtag text in a dialog titled "Hashtag tapped" with a single Ok
        /// button.
        /// </summary>
        async void OnHashtag(string hashTag)
        {
            await MessageDialog.ShowAsync("Hashtag tapped", hashTag, "Ok");
        }
        #endregion


        #region Overrides
        /// <summary>
        /// A UserCommentCount only updates a tip that an earlier call has already stored in
        /// BeautyTip, so a BeautyTip must arrive first. Any other type of navigation data changes
        /// nothing here and is just passed to the base class.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is BeautyTip beautyTip)
                {
                    BeautyTip = beautyTip;
                    BeautyTipProducts = new ObservableCollection<BeautyTipProduct>();
                    List<BeautyTipProduct> beautyTipProductList = new List<BeautyTipProduct>();
                    // Keeps the first product seen for each Product_GUID and keeps step order.
                    // Example: step A holds P1 and P2, step B holds P2 and P3, giving P1, P2, P3.
                    // Each product is checked against the whole list built so far.
                    foreach (var product in beautyTip.BeautyTipSteps.SelectMany(x => x.BeautyTipProducts))
                    {
                        if (beautyTipProductList.Where(x => x.Product_GUID == product.Product_GUID).Count() == 0)
                            beautyTipProductList.Add(product);
                    }
                    // Building the collection from the finished list raises a single property
                    // change rather than one notification per item.
                    BeautyTipProducts = new ObservableCollection<BeautyTipProduct>(beautyTipProductList);
                }
                if (navigationData is UserCommentCount comment)
                {
                    // Adds the increment to the stored total, for example 5 comments plus an
                    // IncrementalCount of 2 gives 7.
                    BeautyTip.TotalComments += comment.IncrementalCount;
                }
                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // The exception is logged and then rethrown, so the caller awaiting initialization
                // still sees the failure.
                throw ex;
            }
        }
        #endregion


        #region Command Bindings

        async void OnBeautyTipMediaTapped(BeautyTipMedia param)
        {
            // IsBusy blocks repeated taps while a navigation or request is still running. The
            // finally block always clears it again.
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // Media types not listed in this switch do nothing, but still go through the
                // finally block that clears IsBusy.
                switch (param.SystemMediaType)
                {
                    case Enumerations.SystemMediaType.Image:
                        await NavigateToModalAsync<ImageViewModel>(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.URL:
                        await Browser.OpenAsync(param.MediaURL);
                        break;
                    // Facebook, YouTube and Instagram links all take the same path: open the URL
                    // through an app that can handle it if the launcher reports one, otherwise
                    // fall back to the browser.
                    case Enumerations.SystemMediaType.Facebook_URL:
                        if (await Launcher.CanOpenAsync(param.MediaURL))
                            await Launcher.OpenAsync(param.MediaURL);
                        else
                            await Browser.OpenAsync(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.YouTube_URL:
                        if (await Launcher.CanOpenAsync(param.MediaURL))
                            await Launcher.OpenAsync(param.MediaURL);
                        else
                            await Browser.OpenAsync(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.Instagram_URL:
                        if (await Launcher.CanOpenAsync(param.MediaURL))
                            await Launcher.OpenAsync(param.MediaURL);
                        else
                            await Browser.OpenAsync(param.MediaURL);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        async void OnLikeTapped()
        {
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // Guests get a confirmation dialog instead of a like. Accepting opens sign-up and
                // then records the analytics event. The early return still runs the finally block,
                // so IsBusy is cleared.
                if (App.SettingsService.IsGuestUser)
                {
                    bool confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }
                // IsLoading is set only past the guest check, so the loading indicator covers just
                // the service call.
                this.IsLoading = true;
                UserReaction like = new UserReaction();
                like.TransactionID = BeautyTip.BeautyTipID;
                like.SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.BeautyTip;
                like.SystemUserReactionTypeID = (int)Enumerations.SystemUserReactionType.Like;
                // Sends a removal only when the tip is marked liked and a stored like GUID exists.
                // A liked tip without a GUID is sent as a new like.
                if (BeautyTip.IsLikedByUser && BeautyTip.UserLikeGUID.HasValue)
                {
                    like.GUID = BeautyTip.UserLikeGUID.Value;
                    like.IsDeleted = true;
                }
                else
                {
                    like.IsDeleted = false;
                }
                // A null result leaves the tip's like state and counters unchanged.
                UserReaction result = await LikeService.InsertOrUpdateItemLiveAsync(like);
                if (result != null)
                {
                    // The local state follows the returned IsDeleted flag, not the request.
                    // Example: TotalLikes 10 and liked, the server returns IsDeleted true, so
                    // TotalLikes becomes 9 and UserLikeGUID is cleared.
                    if (!result.IsDeleted)
                    {
                        BeautyTip.IsLikedByUser = true;
                        BeautyTip.TotalLikes += 1;
                        BeautyTip.UserLikeGUID = result.GUID;
                    }
                    else
                    {
                        BeautyTip.IsLikedByUser = false;
                        BeautyTip.TotalLikes -= 1;
                        BeautyTip.UserLikeGUID = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsLoading = false;
                this.IsBusy = false;
            }
        }

        async void OnCommentTapped()
        {
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // Same guest gate as the like handler: guests are offered sign-up and the comment
                // page is not opened.
                if (App.SettingsService.IsGuestUser)
                {
                    bool confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }
                // The comment modal receives only the transaction type and the tip ID, which
                // identify which item's comments to show.
                var parameter = new CommentViewModelParameter()
                {
                    SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.BeautyTip,
                    TransactionID = BeautyTip.BeautyTipID
                };
                await NavigateToModalAsync<CommentViewModel>(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }

        }

        async void OnCameraTapped()
        {
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // Same guest gate: a guest never reaches the picture modal.
                if (App.SettingsService.IsGuestUser)
                {
                    bool confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }
                    return;
                }
                // PictureBytes starts null. The tip's ID, transaction type and name, used as
                // Title, travel to the SnapAndSendViewModel modal.
                var cameraPicture = new SnapAndSend()
                {
                    PictureBytes = null,
                    SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.BeautyTip,
                    TransactionID = BeautyTip.BeautyTipID,
                    Title = BeautyTip.Name
                };
                await NavigateToModalAsync<SnapAndSendViewModel>(cameraPicture);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }

        }

        async void OnProductTapped(string param)
        {
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // The string from the binding is passed unchanged as navigation data to the
                // product page.
                await NavigateToAsync<ProductViewModel>(param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        async void OnProductTapped(BeautyTipProduct param)
        {
            if (this.IsBusy)
            {
                return;
            }
            try
            {
                this.IsBusy = true;
                // Navigates using the product's name rather than its GUID. A null parameter throws
                // here, and the exception goes to the handler, with IsBusy still cleared
                // afterward.
                await NavigateToAsync<ProductViewModel>(param.Product_Name);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #endregion


    }
}
