/*
 * Loads one product by name or by ID, splits its media into images and links, and fills in related
 * recipes, beauty tips and outlet promotions for the product page. InitializeAsync picks the
 * loader by the type of the navigation data. Each loader clears state with ResetViewModel, fetches
 * the product and hands it to SetProduct, which builds the media collections and starts the two
 * refresh methods. The loaders and refreshes are async void, so they run without being awaited and
 * report their own errors through ExceptionHandler. Tap handlers check IsBusy to ignore taps while
 * one is running, and TryMeModel puts recipes and beauty tips into one list for the view.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cyvolin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Cyvolin.Enumerations;
using JalteTo.Mobile.Core.Helpers;

namespace Cyvolin.ViewModels
{
    public class ProductViewModel : ViewModelBase
    {
        #region Variables

        private Product _product;

        private int _selectedTabIndex;
        private ObservableCollection<ProductMedia> _productImageSource;
        private ObservableCollection<ProductMedia> _productLinkSource;
        private bool _isDescriptionExpanded;
        private ObservableCollection<TryMeModel> _tryMeModels;
        private bool _isCarouselVisible;
        private ProductMedia _singleImage;
        private ObservableCollection<OutletPromo> _outletPromos;
        private readonly IProductService ProductService;
        private readonly IBeautyTipService BeautyTipService;
        private readonly IRecipeService RecipeService;
        private readonly IOutletPromoService OutletPromoService;

        #endregion

        #region Properties

        public Product Product
        {
            get => _product;
            set
            {
                _product = value;

                OnPropertyChanged(nameof(Product));
            }
        }

        /// <summary>
        /// Setting this collection also recomputes SingleImage and IsCarouselVisible from it.
        /// </summary>
        public ObservableCollection<ProductMedia> ProductImageSource
        {
            get => _productImageSource;
            set
            {
                _productImageSource = value;

                OnPropertyChanged(nameof(ProductImageSource));

                // Both are reset first so nothing from a previous product survives. A null or
                // empty collection shows neither, one item sets SingleImage to that item, and
                // three items show the carousel with SingleImage left null.
                IsCarouselVisible = false;
                SingleImage = null;
                
                if(value != null  && value.Count > 0)
                {
                    if (value.Count == 1)
                        SingleImage = value[0];
                    else
                        IsCarouselVisible = true;
                }
            }
        }

        public ProductMedia SingleImage
        {
            get => _singleImage;
            set
            {
                _singleImage = value;

                OnPropertyChanged(nameof(SingleImage));
            }
        }
        public ObservableCollection<ProductMedia> ProductLinkSource
        {
            get => _productLinkSource;
            set
            {
                _productLinkSource = value;

                OnPropertyChanged(nameof(ProductLinkSource));
            }
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                _selectedTabIndex = value;

                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        public bool IsDescriptionExpanded
        {
            get => _isDescriptionExpanded;
            set
            {
                _isDescriptionExpanded = value;

                OnPropertyChanged(nameof(IsDescriptionExpanded));
            }
        }

        public ObservableCollection<TryMeModel> TryMeModels
        {
            get => _tryMeModels;
            set
            {
                _tryMeModels = value;

                OnPropertyChanged(nameof(TryMeModels));
            }
        }

        public bool IsCarouselVisible
        {
            get => _isCarouselVisible;
            set
            {
                _isCarouselVisible = value;

                OnPropertyChanged(nameof(IsCarouselVisible));
            }
        }

        public ObservableCollection<OutletPromo> OutletPromos
        {
            get => _outletPromos;
            set
            {
                _outletPromos = value;

                OnPropertyChanged(nameof(OutletPromos));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each getter builds a new Command. The generic ones pass the tapped item through as the
        /// parameter.
        /// </summary>
        public ICommand CommandProductLinkTapped => new Command<ProductMedia>((param) => OnProductLinkTapped(param));
        public ICommand CommandReadMore => new Command(() => OnReadMoreTapped());
        public ICommand CommandTryMeItemTapped => new Command<TryMeModel>((param) => OnTryMeItemTapped(param));
        public ICommand CommandContactUsTapped => new Command(() => OnContactUsTapped());

        #endregion

        public ProductViewModel(INavigationService navigationService, IProductService productService, IBeautyTipService beautyTipService, IRecipeService recipeService,
                                 IOutletPromoService outletPromoService) : base(navigationService)
        {
            ProductService = productService;
            BeautyTipService = beautyTipService;
            RecipeService = recipeService;
            OutletPromoService = outletPromoService;

            // Gives every collection an empty instance, so bindings and RefreshPromo's Clear call
            // find non-null collections before any product is loaded.
            ResetViewModel();
        }

        #region Override Methods

        public override async Task InitializeAsync(object navigationData)
        {
            try {
                // A string is taken as a product name and an int as a product ID. Any other data
                // loads nothing, and the page stays in its reset state.
                switch (navigationData) {
                    case string productName:
                        // Not awaited: the base initialisation below runs while the product is
                        // still being fetched, and load errors are handled inside the loader.
                        LoadProductAsync(productName);

                        break;

                    case int productID:
                        LoadProductAsync(productID);
                        break;
                }

                await base.InitializeAsync(navigationData);
            }
                catch (Exception ex) {
                    ExceptionHandler.LogException(ex);
                    throw ex;
                }
        }

        /// <summary>
        /// Resets before fetching, so the previous product's media, tips and promotions disappear
        /// while loading. A null result leaves the page reset with no message.
        /// </summary>
        private async void LoadProductAsync(string param)
        {
            try
            {
                base.IsLoading = true;

                ResetViewModel();

                var product = await ProductService.GetItemLiveAsync_ByName(param);
                if(product != null)
                    SetProduct(product);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // IsLoading goes false once SetProduct returns, but the recipe, tip and promotion
                // requests it started may still be running.
                base.IsLoading = false;
            }
        }

        /// <summary>
        /// Same flow as the name overload, but the product is looked up by its ID.
        /// </summary>
        private async void LoadProductAsync(int productID)
        {
            try
            {
                base.IsLoading = true;

                ResetViewModel();

                var product = await ProductService.GetItemLiveAsync_ByID(productID);
                if (product != null)
                    SetProduct(product);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                base.IsLoading = false;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Image media rows become photos and URL rows become web links; rows of any other type
        /// are ignored. A null ProductMedias throws here and is caught below.
        /// </summary>
        private void SetProduct(Product product)
        {
            try
            {
                Product = product;
                ProductImageSource = new ObservableCollection<ProductMedia>(product.ProductMedias.Where(m => m.SystemMediaTypeID == (int)SystemMediaType.Image).ToList());
                ProductLinkSource = new ObservableCollection<ProductMedia>(product.ProductMedias.Where(m => m.SystemMediaTypeID == (int)SystemMediaType.URL).ToList());

                // Both refreshes read Product, so Product must be assigned before they start, as
                // it is above. They run concurrently and neither is awaited.
                RefreshBeautyTipsRecipes();
                RefreshPromo();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void ResetViewModel()
        {
            try
            {
                // A new product always opens on the first tab with its description collapsed.
                SelectedTabIndex = 0;
                IsDescriptionExpanded = false;

                Product = null;
                // Assigning through the setter also clears SingleImage and hides the carousel.
                ProductImageSource = new ObservableCollection<ProductMedia>();
                ProductLinkSource = new ObservableCollection<ProductMedia>();
                TryMeModels = new ObservableCollection<TryMeModel>();
                OutletPromos = new ObservableCollection<OutletPromo>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void RefreshPromo()
        {
            try
            {
                if(Product != null)
                {
                    // The old promotions are cleared at once. A null reply leaves the list empty.
                    // Otherwise the list is replaced by a new collection sorted by Name.
                    OutletPromos.Clear();
                    var outletPromos = await OutletPromoService.GetOutletPromoByProductAsync(Product.ProductID);
                    if (outletPromos != null)
                    {
                        OutletPromos = new ObservableCollection<OutletPromo>(outletPromos.OrderBy(x => x.Name));
                    }
                }
          
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }

        private async void RefreshBeautyTipsRecipes()
        {
            // A product ID of 0 counts as no product here and skips both lookups, whereas
            // RefreshPromo checks only for a null Product.
            if (Product == null || Product.ProductID == 0)
                return;

            try
            {
                // The old items are emptied first, and the list is assigned once at the end, with
                // recipes before beauty tips. If either request throws, the list stays empty.
                TryMeModels = new ObservableCollection<TryMeModel>();
                var tryMeItems = new List<TryMeModel>();

                var recipes = await RecipeService.GetRangeByProduct(Product.ProductID);
                if (recipes != null)
                    tryMeItems.AddRange(recipes.Select(x => new TryMeModel(x)));

                var beautyTips = await BeautyTipService.GetRangeByProduct(Product.ProductID);
                if (beautyTips != null)
                    tryMeItems.AddRange(beautyTips.Select(x => new TryMeModel(x)));

                TryMeModels = new ObservableCollection<TryMeModel>(tryMeItems);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }


        private async void OnTryMeItemTapped(TryMeModel param)
        {
            if (IsBusy) return;

            try
            {
                base.IsLoading = true;

                // Fetches the full item by ID through a service resolved from ViewModelLocator
                // rather than the injected fields, then opens the matching detail page with it.
                // Any other Type only toggles IsLoading.
                switch (param.Type)
                {
                    case SystemTransactionType.BeautyTip:
                        var beautyTip = await ViewModelLocator.Resolve<BeautyTipService>().GetItemLiveAsync(param.ID);
                        await NavigateToAsync<BeautyTipsDetailViewModel>(beautyTip);
                        break;
                    case SystemTransactionType.Recipe:
                        var recipe = await ViewModelLocator.Resolve<RecipeService>().GetItemLiveAsync(param.ID);
                        await NavigateToAsync<RecipesDetailViewModel>(recipe);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                base.IsLoading = false;
            }
        }

        private async void OnContactUsTapped()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // Guests are offered sign-up instead of the contact page. Declining just returns.
                // Accepting opens SignUpViewModel and then tracks the sign-up event. In neither
                // case is the product passed on.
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

                // Signed-in users reach the contact page with the current Product as its
                // navigation data.
                await NavigateToAsync<ContactUsViewModel>(Product);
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

         private void OnProductLinkTapped(ProductMedia param)
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;
                // The returned task is not awaited, so IsBusy is released as soon as the call
                // returns, without waiting for the browser to open.
                Browser.OpenAsync(param.MediaURL);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnReadMoreTapped()
        {
            try
            {
                // Each tap flips the description between collapsed and expanded.
                IsDescriptionExpanded = !IsDescriptionExpanded;
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Gives recipes and beauty tips one shape so they can share the TryMeModels list. Type tells
    /// OnTryMeItemTapped which service and detail page to use, and ID holds the recipe or tip ID to
    /// match.
    /// </summary>
    public class TryMeModel
    {

        public int ID { get; set; }
        public SystemTransactionType Type { get; set; }
        public string Name { get; set; }
        public string MediaURL { get; set; }
        
        public TryMeModel(BeautyTip x)
        {
            // If x is null, the exception is handled here and the properties keep their defaults:
            // ID 0, Name and MediaURL null. The Recipe constructor below behaves the same way.
            try
            {
                ID = x.BeautyTipID;
                Type = SystemTransactionType.BeautyTip;
                Name = x.Name;
                MediaURL = x.MediaURL;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            
        }

        public TryMeModel(Recipe x)
        {
            try
            {
                ID = x.RecipeID;
                Type = SystemTransactionType.Recipe;
                Name = x.Name;
                MediaURL = x.MediaURL;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
