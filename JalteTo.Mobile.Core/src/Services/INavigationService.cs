/*
 * Contract for navigation driven by view model type: push or modal pages with an optional
 * parameter, go back, trim the back stack, and show popups.
 */
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Services
{
    public interface INavigationService
    {
        ViewModelBase PreviousPageViewModel { get; }

        /// <summary>
        /// The notification ID defaults to 0 when none is given.
        /// </summary>
        Task InitializeAsync(int fsmNotificationID = 0);
        Task GoBackAsync(object parameter = null);
        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;
        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase;
        Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task RemoveLastFromBackStackAsync();
        Task RemoveBackStackAsync();
        Task ShowPopupAsync(View content);
    }
}
