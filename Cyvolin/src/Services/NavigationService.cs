/*
 * Opens the page for a view model type and pushes it, normally or modally, on the current root's
 * navigation. It then calls the view model's InitializeAsync with the parameter. GoBackAsync pops
 * the top page and re-initializes the view model of the page it reveals. Every member reads the
 * live Application.Current.MainPage, so once InitializeAsync swaps the root between the shell and
 * a navigation page, later calls use the new root's stacks. GetPageStack flattens the root, pushed
 * and modal pages into one list, which PreviousPageViewModel and GoBackAsync index from the end.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.ViewModels;
using Cyvolin.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Cyvolin.Services
{
    /// <summary>
    /// Opens the view of a view model by name (Namespace.ViewModels.XViewModel shows
    /// Namespace.Views.XView) on the navigation of the current root, a shell or a navigation
    /// page, and hands the parameter to the view model's InitializeAsync.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Read on every access rather than kept, so a replaced root takes effect at once.
        /// </summary>
        private static Page MainPage => Application.Current.MainPage;

        private static INavigation Navigation => MainPage.Navigation;

        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var pages = GetPageStack();
                // The second entry from the end is the page under the top one, modal pages
                // included. For example, [Root, A, B] gives A's view model. It is null with fewer
                // than two pages or when that page's BindingContext is not a ViewModelBase.
                return pages.Count > 1 ? pages[pages.Count - 2]?.BindingContext as ViewModelBase : null;
            }
        }

        /// <summary>
        /// Shows the shell when signed in, the login page otherwise, then opens the notification's
        /// detail when an ID is given.
        /// </summary>
        public async Task InitializeAsync(int fsmNotificationID = 0)
        {
            try
            {
                // Setting MainPage drops the old root with its stacks, so the notification page
                // below is pushed on the fresh root.
                if (App.SettingsService.IsLoggedIn)
                    Application.Current.MainPage = new AppShellView();
                else
                    Application.Current.MainPage = new NavigationPage(new LoginView());

                // Zero means no notification; any other ID becomes the parameter of
                // NotificationDetailViewModel.InitializeAsync.
                if (fsmNotificationID != 0)
                    await NavigateToAsync<NotificationDetailViewModel>(fsmNotificationID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Closes the top page (modal first) and hands the parameter to the view model of the page
        /// shown again.
        /// </summary>
        public async Task GoBackAsync(object parameter = null)
        {
            try
            {
                // Modal pages sit above pushed ones, so a modal page is closed before any pushed
                // page.
                if (Navigation.ModalStack.Count > 0)
                    await Navigation.PopModalAsync();
                else
                    await Navigation.PopAsync();

                // The stack is read after the pop, so its last page is the one now visible.
                // Passing the parameter to it lets a page hand a result back to the page below.
                var pages = GetPageStack();
                if (pages.LastOrDefault()?.BindingContext is ViewModelBase viewModel)
                    await viewModel.InitializeAsync(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                // All four navigate overloads funnel into InternalNavigateToAsync. The variants
                // without a parameter pass null, and only the modal ones pass true.
                return InternalNavigateToAsync(typeof(TViewModel), null, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return InternalNavigateToAsync(typeof(TViewModel), parameter, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            try
            {
                return InternalNavigateToAsync(typeof(TViewModel), null, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            try
            {
                return InternalNavigateToAsync(typeof(TViewModel), parameter, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes the page below the top one, so going back skips it.
        /// </summary>
        public Task RemoveLastFromBackStackAsync()
        {
            try
            {
                var stack = Navigation.NavigationStack;
                // Requiring two pages keeps the root. For example, [Root, A, B] loses A, so going
                // back from B lands on Root.
                if (stack.Count > 1 && stack[stack.Count - 2] != null)
                    Navigation.RemovePage(stack[stack.Count - 2]);

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes every page below the top one, except a shell section's root.
        /// </summary>
        public Task RemoveBackStackAsync()
        {
            try
            {
                var stack = Navigation.NavigationStack;
                // Take(Count - 1) spares the top page, and ToList copies the pages before removing
                // them, so the stack is not changed while it is enumerated. A single-page stack
                // gives Take(0) and nothing is removed.
                foreach (var page in stack.Take(stack.Count - 1).Where(p => p != null).ToList())
                    Navigation.RemovePage(page);

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task ShowPopupAsync(View content)
        {
            try
            {
                // The view is wrapped in a bare ContentPage pushed modally, so GoBackAsync closes
                // it as a modal page.
                return Navigation.PushModalAsync(new ContentPage { Content = content });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async Task InternalNavigateToAsync(Type viewModelType, object parameter, bool modal)
        {
            try
            {
                Page page = CreatePage(viewModelType);

                if (modal)
                    await Navigation.PushModalAsync(page);
                else
                    await Navigation.PushAsync(page);

                // Initialization runs after the push finishes, so the page is already on screen
                // while its view model loads. A page whose BindingContext is not a ViewModelBase
                // is shown without initialization.
                if (page.BindingContext is ViewModelBase viewModel)
                    await viewModel.InitializeAsync(parameter);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private static Page CreatePage(Type viewModelType)
        {
            try
            {
                // For example, Cyvolin.ViewModels.LoginViewModel becomes
                // Cyvolin.Views.LoginViewModel, and cutting the trailing "Model" gives
                // Cyvolin.Views.LoginView. The cut assumes every view model name ends in "Model".
                var viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.");
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
                // The view is looked up in the view model's own assembly with an
                // assembly-qualified name, so both must live in the same assembly.
                var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
                var viewType = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewAssemblyName));
                if (viewType == null)
                    throw new Exception($"Cannot locate page type for {viewModelType}");

                // Activator needs a parameterless constructor on the view type.
                return Activator.CreateInstance(viewType) as Page;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The pages from the bottom to the top: the root (a shell's current section root), the
        /// pushed pages, then the modal pages.
        /// </summary>
        private static List<Page> GetPageStack()
        {
            try
            {
                var pages = new List<Page>();
                if (MainPage is Shell shell)
                {
                    // The shell's root is the content page of the current item's current section,
                    // falling back to CurrentPage when any level along the way is null.
                    pages.Add((shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page ?? shell.CurrentPage);
                    // Skip(1) leaves out the slot the navigation stack keeps for the section root,
                    // so the root is not listed twice.
                    pages.AddRange(shell.Navigation.NavigationStack.Skip(1));
                }
                else if (MainPage is NavigationPage)
                    pages.AddRange(Navigation.NavigationStack);
                else
                    pages.Add(MainPage);

                // Modal pages are appended last because they sit above every pushed page.
                pages.AddRange(Navigation.ModalStack);
                return pages;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
