/*
 * Holds the app's single TinyIoC container and connects views to their view models. The static
 * constructor registers the view models and services once. Views that set the AutoWireViewModel
 * attached property get a view model resolved from the container by naming convention, assigned as
 * their BindingContext. Resolve and RegisterSingleton let other code read from and add to the same
 * container, and Cleanup replaces a type's registration so its next resolution is built again.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Services;
using System;
using System.Globalization;
using System.Reflection;
using TinyIoC;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Created and filled in the static constructor, which C# runs before the first use of any
        /// member of this class.
        /// </summary>
        private static TinyIoCContainer _container;

        /// <summary>
        /// Setting this attached property on a view runs OnAutoWireViewModelChanged, which builds
        /// and binds the matching view model.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        public static bool UseMockService { get; set; }

        static ViewModelLocator()
        {
            // Any exception goes to HandleException and ends the run, so every registration after
            // the failing one is missing from the container.
            try
            {
                _container = new TinyIoCContainer();

                _container.Register<LoginViewModel>();
                _container.Register<SignUpViewModel>();

                _container.Register<AppShellViewModel>();

                // Types marked AsSingleton resolve to one shared instance, so their state, such as
                // values typed into a form, carries over between visits. Types registered without
                // it use TinyIoC's default lifetime.
                _container.Register<HomeViewModel>().AsSingleton();
                _container.Register<BeautyTipsViewModel>().AsSingleton();
                _container.Register<RecipesViewModel>().AsSingleton();
                _container.Register<FeaturedProductViewModel>().AsSingleton();
                _container.Register<PromoViewModel>().AsSingleton();
                _container.Register<ProfileViewModel>().AsSingleton();
                _container.Register<AboutViewModel>().AsSingleton();
                _container.Register<EventViewModel>().AsSingleton();
                _container.Register<ContactUsViewModel>().AsSingleton();
                _container.Register<CommentViewModel>().AsSingleton();
                _container.Register<ImageViewModel>().AsSingleton();
                _container.Register<SnapAndSendViewModel>().AsSingleton();
                _container.Register<ProfilePreferencesAllergensViewModel>().AsSingleton();
                _container.Register<UserChangePasswordViewModel>().AsSingleton();
                _container.Register<ScanQrCodeViewModel>().AsSingleton();
                _container.Register<OTPViewModel>().AsSingleton();
                _container.Register<DatePickerViewModel>().AsSingleton();
                _container.Register<NotificationViewModel>().AsSingleton();
                _container.Register<NotificationDetailViewModel>().AsSingleton();


                _container.Register<RecipesDetailViewModel>();
                _container.Register<BeautyTipsDetailViewModel>();
                _container.Register<ProductViewModel>();
                _container.Register<EventDetailViewModel>();
                _container.Register<GiftItemDetailViewModel>();

                _container.Register<UserPointQueryViewModel>().AsSingleton();
                _container.Register<GiftItemViewModel>().AsSingleton();
                _container.Register<ProfileNotificationPreferencesViewModel>().AsSingleton();


                // Interface-to-class registrations let constructors ask for the interface; TinyIoC
                // fills those parameters when it builds a view model.
                _container.Register<INavigationService, NavigationService>();
                _container.Register<IDialogService, DialogService>();
                _container.Register<IIdentityService, IdentityService>();
                _container.Register<IRequestProvider, RequestProvider>();

                _container.Register<ISettingsService, SettingsService>();
                _container.Register<IUserSessionService, UserSessionService>();
                _container.Register<IBeautyTipService, BeautyTipService>();
                _container.Register<IUserReactionService, UserReactionService>();
                _container.Register<IUserCommentService, UserCommentService>();
                _container.Register<ISnapAndSendService, SnapAndSendService>();
                _container.Register<ICategoryService, CategoryService>();
                _container.Register<IRecipeService, RecipeService>();
                _container.Register<IProductService, ProductService>();
                _container.Register<IFeaturedProductService, FeaturedProductService>();

                _container.Register<ISignUpService, SignUpService>();
                _container.Register<IOTPService, OTPService>();
                _container.Register<IProductProfileService, ProductProfileService>();
                _container.Register<IProductOnlineCategoryService, ProductOnlineCategoryService>();
                _container.Register<IUserProductProfileMappingService, UserProductProfileMappingService>();
                _container.Register<IPromoService, PromoService>();
                _container.Register<IEventService, EventService>();
                _container.Register<IOutletPromoService, OutletPromoService>();
                _container.Register<IUserService, UserService>();
                _container.Register<IUserPointService, UserPointService>();
                _container.Register<IContactUsService, ContactUsService>();
                _container.Register<IFSMNotificationService, FSMNotificationService>();
                _container.Register<IAzureNotificationDeviceInstallationService, AzureNotificationDeviceInstallationService>();
                _container.Register<IPushNotificationActionService, PushNotificationActionService>();
                _container.Register<IReasonService, ReasonService>();
                _container.Register<IAccountRemovalRequestService, AccountRemovalRequestService>();
                _container.Register<IGiftItemService, GiftItemService>();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.HandleException(ex);
            }
        }

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            try
            {
                // Reads the attached flag; logging and then rethrowing means a failure is recorded
                // and still reaches the caller.
                return (bool)bindable.GetValue(ViewModelLocator.AutoWireViewModelProperty);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            try
            {
                bindable.SetValue(ViewModelLocator.AutoWireViewModelProperty, value);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void UpdateDependencies(bool useMockServices)
        {
            try
            {
                // Records the choice in UseMockService; the container registrations are left
                // unchanged.
                if (useMockServices)
                {
                    UseMockService = true;
                }
                else
                {
                    UseMockService = false;
                }
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void RegisterSingleton<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            try
            {
                // Adds an interface-to-class mapping as a single shared instance into the same
                // container that the static constructor filled.
                _container.Register<TInterface, T>().AsSingleton();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static T Resolve<T>() where T : class
        {
            try
            {
                // Throws, after logging, when the type or one of its constructor dependencies
                // cannot be resolved.
                return _container.Resolve<T>();
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void Cleanup(Type cleanupType, bool asSingleton)
        {
            try
            {
                // Unregistering drops the existing registration, including any shared instance it
                // held. The type is then registered again without AsSingleton, so the next Resolve
                // builds a new object.
                _container.Unregister(cleanupType);
                _container.Register(cleanupType);
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // Only Elements can carry a BindingContext; anything else is ignored.
                var view = bindable as Element;
                if (view == null)
                {
                    return;
                }

                var viewType = view.GetType();
                // Maps view to view model by name: Cyvolin.Views.LoginView becomes
                // "Cyvolin.ViewModels.LoginViewModel, " followed by the assembly's full name, an
                // assembly-qualified name that Type.GetType can load. Every ".Views." segment in
                // the full name is replaced.
                var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
                var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
                var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

                var viewModelType = Type.GetType(viewModelName);
                // A view with no view model following this pattern keeps its existing
                // BindingContext.
                if (viewModelType == null)
                {
                    return;
                }
                // Resolved through the container, so the lifetime set in the static constructor
                // applies and constructor services are injected.
                var viewModel = _container.Resolve(viewModelType);
                view.BindingContext = viewModel;
            }
            catch (Exception ex)
            {
                JalteTo.Mobile.Core.Exceptions.ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
