/*
 * Shows one recipe passed in through navigation and handles the actions on its detail page:
 * opening media, liking, commenting, taking a picture and opening products. InitializeAsync must
 * first receive a Recipe. A later call with a UserCommentCount changes the comment total of that
 * same recipe. Each action handler uses IsBusy to ignore taps while another action runs. The like,
 * comment and camera actions stop guest users and offer sign-up instead. Liking works as a toggle:
 * it sends either a new like or the deletion of the user's existing one, and then updates the
 * recipe from the service's answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class RecipesDetailViewModel : ViewModelBase
    {
        #region Fields

        private Recipe _recipe;
        private ObservableCollection<UserComment> _comments;
        private ObservableCollection<RecipeProduct> _recipeProducts;

        #endregion

        #region Properties

        public readonly IUserReactionService LikeService;
        public readonly ISnapAndSendService SnapAndSendService;

        public Recipe Recipe
        {
            get { return _recipe; }
            set { _recipe = value; OnPropertyChanged(nameof(Recipe)); }
        }

        public ObservableCollection<RecipeProduct> RecipeProducts
        {
            get { return _recipeProducts; }
            set { _recipeProducts = value; OnPropertyChanged(nameof(RecipeProducts)); }
        }

        public ObservableCollection<UserComment> Comments
        {
            get { return _comments; }
            set { _comments = value; OnPropertyChanged(nameof(Comments)); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command. Two product commands exist, one taking a plain string
        /// and one taking a RecipeProduct, and they reach different OnProductTapped overloads.
        /// </summary>
        public ICommand CommandMediaTapped => new Command<RecipeMedia>((RecipeMedia param) => OnRecipeMediaTapped(param));
        public ICommand CommandLikeTapped => new Command(() => OnLikeTapped());
        public ICommand CommandCommentTapped => new Command(() => OnCommentTapped());
        public ICommand CommandCameraTapped => new Command(() => OnCameraTapped());
        public ICommand CommandProductTapped => new Command<string>((string param) => OnProductTapped(param));
        public ICommand CommandRecipeProductTapped => new Command<RecipeProduct>((RecipeProduct param) => OnProductTapped(param));

        #endregion


        public RecipesDetailViewModel(INavigationService navigationService, IUserReactionService likeService, ISnapAndSendService cameraPictureService)
            : base(navigationService)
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

        /// <summary>
        /// Shows the tapped hashtag in a dialog with a fixed title and an Ok button.
        /// </summary>
        async void OnHashtag(string hashTag)
        {
            await MessageDialog.ShowAsync("Hashtag tapped", hashTag, "Ok");
        }

        #region Overridable methods

        /// <summary>
        /// Takes either a Recipe, which fills the page, or a UserCommentCount, which is added to
        /// the current recipe's TotalComments. With a UserCommentCount but no Recipe set, the
        /// exception is logged and thrown to the caller instead of being shown.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is Recipe recipe)
                {
                    Recipe = recipe;

                    RecipeProducts = new ObservableCollection<RecipeProduct>();

                    var products = new List<RecipeProduct>();

                    // Collects the products of all steps in step order and keeps only the first
                    // one for each Product_GUID. A product used in steps 1 and 3 is listed once,
                    // with its step-1 data.
                    foreach (var product in Recipe.RecipeSteps.SelectMany(x => x.RecipeProducts))
                        if (products.Where(x => x.Product_GUID == product.Product_GUID).Count() == 0)
                            products.Add(product);

                    RecipeProducts = new ObservableCollection<RecipeProduct>(products);
                }

                if (navigationData is UserCommentCount userCommentCount)
                {
                    Recipe.TotalComments += userCommentCount.IncrementalCount;
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Image media opens in a modal viewer, plain URLs open in the browser, and social links
        /// open in an app when possible. Any other media type does nothing.
        /// </summary>
        async void OnRecipeMediaTapped(RecipeMedia param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                switch (param.SystemMediaType)
                {
                    case Enumerations.SystemMediaType.Image:
                        await NavigateToModalAsync<ImageViewModel>(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.URL:
                        await Browser.OpenAsync(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.Facebook_URL:
                    case Enumerations.SystemMediaType.YouTube_URL:
                    case Enumerations.SystemMediaType.Instagram_URL:
                        // Opens the link in a matching app when the platform reports one, and
                        // falls back to the browser otherwise.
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
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends one like record for the recipe: a new one, or a deletion of the user's existing
        /// one.
        /// </summary>
        async void OnLikeTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // A guest returns here before IsLoading is set; the finally block still releases
                // IsBusy.
                if (App.SettingsService.IsGuestUser)
                {
                    var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }

                    return;
                }

                IsLoading = true;

                var like = new UserReaction()
                {
                    TransactionID = Recipe.RecipeID,
                    SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.Recipe,
                    SystemUserReactionTypeID = (int)Enumerations.SystemUserReactionType.Like,
                };

                // An unlike needs both the flag and the stored GUID. If the flag is set without a
                // GUID, a fresh like is sent instead.
                if (Recipe.IsLikedByUser && Recipe.UserLikeGUID.HasValue)
                {
                    like.GUID = Recipe.UserLikeGUID.Value;
                    like.IsDeleted = true;
                }
                else
                {
                    like.IsDeleted = false;
                }

                var result = await LikeService.InsertOrUpdateItemLiveAsync(like);

                // A null answer leaves the recipe unchanged. The direction comes from the returned
                // IsDeleted, not from the request: an active like moves TotalLikes from 7 to 8 and
                // stores its GUID, and a deletion moves it back and clears the GUID.
                if (result != null)
                {
                    if (result.IsDeleted == false)
                    {
                        Recipe.IsLikedByUser = true;
                        Recipe.TotalLikes++;
                        Recipe.UserLikeGUID = result.GUID;
                    }
                    else
                    {
                        Recipe.IsLikedByUser = false;
                        Recipe.TotalLikes--;
                        Recipe.UserLikeGUID = null;
                    }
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

        /// <summary>
        /// After the guest check, opens the comment page modally for this recipe, keyed by
        /// transaction type and recipe ID.
        /// </summary>
        async void OnCommentTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }

                    return;
                }

                var parameter = new CommentViewModelParameter()
                {
                    SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.Recipe,
                    TransactionID = Recipe.RecipeID
                };

                await NavigateToModalAsync<CommentViewModel>(parameter);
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

        async void OnCameraTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                if (App.SettingsService.IsGuestUser)
                {
                    var confirmCreateAccount = await MessageDialog.ConfirmAsync(Translator.Translate("GuestAccountFeatureNotAvailable"), "", Translator.Translate("Yes"), Translator.Translate("No"));

                    if (confirmCreateAccount)
                    {
                        await NavigateToAsync<SignUpViewModel>();
                        Functions.Analytics_TrackEvent("SignUp_1_Profile");
                    }

                    return;
                }

                // The snap-and-send page is opened with no picture bytes; the recipe's ID and type
                // link the picture to it, and its name is the title.
                var cameraPicture = new SnapAndSend()
                {
                    PictureBytes = null,
                    SystemTransactionTypeID = (int)Enumerations.SystemTransactionType.Recipe,
                    TransactionID = Recipe.RecipeID,
                    Title = Recipe.Name
                };

                await NavigateToModalAsync<SnapAndSendViewModel>(cameraPicture);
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
        /// Passes the string to the product page exactly as it was received.
        /// </summary>
        async void OnProductTapped(string param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await NavigateToAsync<ProductViewModel>(param);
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
        /// Uses the same busy guard as the string overload.
        /// </summary>
        async void OnProductTapped(RecipeProduct param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // The product is identified by Product_Name here; the other overload receives the
                // tapped word from the step text. ProductViewModel looks up either string by name.
                await NavigateToAsync<ProductViewModel>(param.Product_Name);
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
