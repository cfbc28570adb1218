using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Base
{
    /// <summary>
    /// Base of every view model: busy flags, property notification, and navigation through
    /// INavigationService.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected INavigationService NavigationService { get; }

        bool _isBusy;
        /// <summary>
        /// Set while a command runs; commands return at once while it is true.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        bool _isLoading;
        /// <summary>
        /// Set while a network call runs; independent of IsBusy.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public ICommand CommandGoBack => new Command(async () => await GoBackAsync());

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Receives the navigation parameter, and later whatever a page opened from here passes
        /// back with GoBackAsync.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes this page; the parameter goes to the previous page's InitializeAsync.
        /// </summary>
        public virtual Task GoBackAsync(object parameter = null)
        {
            return NavigationService.GoBackAsync(parameter);
        }

        public virtual void OnViewAppearing()
        {
        }

        public virtual void OnViewDisappearing()
        {
        }

        /// <summary>
        /// The hardware back button goes back like the page's own back command.
        /// </summary>
        public virtual Task HardwareBackButtonPressedAsync()
        {
            return GoBackAsync();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return NavigationService.NavigateToAsync<TViewModel>();
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigationService.NavigateToAsync<TViewModel>(parameter);
        }

        public Task NavigateToModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigationService.NavigateToModalAsync<TViewModel>(parameter);
        }
    }
}
