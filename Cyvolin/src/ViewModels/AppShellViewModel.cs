/*
 * Backs the app shell's flyout menu. Each menu command closes the flyout and navigates to one
 * screen. Logout ends the session and, once it has ended, replaces the main page with a login
 * screen. All navigation handlers share the base IsBusy flag: they return at once while another is
 * running and clear it in finally, so overlapping taps cannot push two pages. Logout sets
 * IsLoading instead, which the navigation handlers do not check. Every handler passes exceptions
 * to ExceptionHandler.HandleException, so a failed navigation never escapes its async void
 * handler.
 */
using JalteTo.Mobile.Core.Base;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Cyvolin.Views;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Services;

namespace Cyvolin.ViewModels
{
    /// <summary>
    /// AppShellViewModel class
    /// </summary>
    public class AppShellViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Backing field for FlyoutIsPresented; the view learns of changes through the
        /// PropertyChanged event raised in the setter.
        /// </summary>
        private bool _flyoutIsPresented;
        #endregion
        #region Properties
        /// <summary>
        /// Flyout is presented.
        /// </summary>
        public bool FlyoutIsPresented
        {
            get
            {
                return _flyoutIsPresented;
            }
            set
            {
                _flyoutIsPresented = value;
                // Raised on every set, even when the value has not changed.
                OnPropertyChanged(nameof(FlyoutIsPresented));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Logout Command.
        /// </summary>
        public ICommand CommandLogout
        {
            get
            {
                // A new Command is created on each get, as with every command below. None supplies
                // a CanExecute check, so blocking repeated taps relies on the IsBusy guards inside
                // the handlers.
                return new Command(() => Logout());
            }
        }
        /// <summary>
        /// Profile Command.
        /// </summary>
        public ICommand CommandProfile
        {
            get
            {
                return new Command(() => Profile());
            }
        }
        /// <summary>
        /// Contact Us Command.
        /// </summary>
        public ICommand CommandContactUs
        {
            get
            {
                return new Command(() => ContactUs());
            }
        }

        /// <summary>
        /// Notifications Command.
        /// </summary>
        public ICommand CommandNotifications
        {
            get
            {
                return new Command(() => Notifications());
            }
        }
        /// <summary>
        /// Beauty Tips Command.
        /// </summary>
        public ICommand CommandBeautyTips
        {
            get
            {
                return new Command(() => BeautyTips());
            }
        }
        /// <summary>
        /// Recipes Command.
        /// </summary>
        public ICommand CommandRecipes
        {
            get
            {
                return new Command(() => Recipes());
            }
        }
        /// <summary>
        /// FeaturedProducts Command.
        /// </summary>
        public ICommand CommandFeaturedProducts
        {
            get
            {
                return new Command(() => FeaturedProducts());
            }
        }
        /// <summary>
        /// Promos Command.
        /// </summary>
        public ICommand CommandPromos
        {
            get
            {
                return new Command(() => Promos());
            }
        }
        /// <summary>
        /// Events Command.
        /// </summary>
        public ICommand CommandEvents
        {
            get
            {
                return new Command(() => Events());
            }
        }
        /// <summary>
        /// About Command.
        /// </summary>
        public ICommand CommandAbout
        {
            get
            {
                return new Command(() => About());
            }
        }
        /// <summary>
        /// Points Command.
        /// </summary>
        public ICommand CommandPoints
        {
            get
            {
                return new Command(() => Points());
            }
        }
        /// <summary>
        /// Gifts Command.
        /// </summary>
        public ICommand CommandGifts
        {
            get
            {
                return new Command(() => Gifts());
            }
        }
        #endregion
        #region Methods
        public AppShellViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
        /// <summary>
        /// Logout from session.
        /// </summary>
        private async void Logout()
        {
            // A menu navigation that is still running (IsBusy) stops a logout from starting.
            if (IsBusy)
                return;
            try
            {
                // IsLoading is set rather than IsBusy, so menu navigations are not blocked while
                // logout runs.
                IsLoading = true;
                // The flyout is closed before logging out so that it is not left open over the
                // page that follows.
                FlyoutIsPresented = false;
                
                // Guest sessions are ended locally through the settings service. Other users go
                // through IUserSessionService, which is resolved from the locator at call time.
                if(App.SettingsService.IsGuestUser)
                    App.SettingsService.Logout();
                else
                    await ViewModelLocator.Resolve<IUserSessionService>().LogoutAsync();

                // The login screen is shown only if the session has actually ended; if IsLoggedIn
                // is still true afterwards, the shell stays as it is.
                if (!App.SettingsService.IsLoggedIn)
                {
                    // Cleanup for LoginViewModel runs before the new LoginView is built.
                    ViewModelLocator.Cleanup(typeof(LoginViewModel), true);
                    // Replacing MainPage with a new navigation root discards the shell and its
                    // back stack.
                    Application.Current.MainPage = new NavigationPage(new LoginView());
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
        private async void ContactUs()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // The flyout is closed before navigation is awaited, so the menu is hidden while
                // the new page is pushed; the other menu handlers follow the same order.
                FlyoutIsPresented = false;
                // Unlike the About screen's contact action, this entry has no guest check and
                // navigates directly.
                await NavigateToAsync<ContactUsViewModel>();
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
        /// Event launch when Notifications is pressed.
        /// </summary>
        private async void Notifications()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;

                //Forcing data refresh from Menu.
                bool forceRefresh = true;
                // Notifications is the only menu entry that passes a navigation parameter; the
                // others navigate without one.
                await NavigateToAsync<NotificationViewModel>(forceRefresh);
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
        /// Event launch when Beauty Tips is pressed.
        /// </summary>
        private async void BeautyTips()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // IsBusy stays set until the push of the BeautyTipsViewModel page finishes, so a
                // second menu tap during the push is ignored.
                await NavigateToAsync<BeautyTipsViewModel>();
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
        /// Event launch when Recipes is pressed.
        /// </summary>
        private async void Recipes()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // Same pattern as the other entries, with RecipesViewModel as the target.
                await NavigateToAsync<RecipesViewModel>();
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
        /// Event launch when Featured Products is pressed.
        /// </summary>
        private async void FeaturedProducts()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // The Featured Products entry navigates to FeaturedProductViewModel.
                await NavigateToAsync<FeaturedProductViewModel>();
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
        /// Event launch when Promos is pressed.
        /// </summary>
        private async void Promos()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // The Promos entry navigates to PromoViewModel.
                await NavigateToAsync<PromoViewModel>();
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
        /// Event launch when Events is pressed.
        /// </summary>
        private async void Events()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // The Events entry navigates to EventViewModel.
                await NavigateToAsync<EventViewModel>();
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
        /// Event launch when Profile is pressed.
        /// </summary>
        private async void Profile()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // No guest check is made here, so guest users reach the profile screen too.
                await NavigateToAsync<ProfileViewModel>();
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
        /// Event launch when About is pressed.
        /// </summary>
        private async void About()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // Navigates to AboutViewModel, the screen with the version, theme and link
                // actions.
                await NavigateToAsync<AboutViewModel>();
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
        /// Event launch when Points is pressed.
        /// </summary>
        private async void Points()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // The Points entry opens UserPointQueryViewModel.
                await NavigateToAsync<UserPointQueryViewModel>();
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
        /// Event launch when Gifts is pressed.
        /// </summary>
        private async void Gifts()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                FlyoutIsPresented = false;
                // The Gifts entry opens GiftItemViewModel. As in every handler above, an exception
                // is handled here and IsBusy is still cleared in finally.
                await NavigateToAsync<GiftItemViewModel>();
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
        #endregion
    }
}
