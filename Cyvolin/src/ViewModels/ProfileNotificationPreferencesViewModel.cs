/*
 * Edits a master notification switch and five topic switches. Their starting values come from a
 * parameter object, and the edited values are handed back when the page navigates back. The master
 * setter copies its value into every topic, so switching it on or off sets all five the same way.
 * The topic commands only toggle while the master is on. InitializeAsync and GoBackAsync both use
 * ProfileNotificationPreferencesViewModelParameter to carry the six flags.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class ProfileNotificationPreferencesViewModel : ViewModelBase
    {
        #region Variables

        private bool _isAgreeNotifications;
        private bool _isAgreeNotifications_BeautyTips;
        private bool _isAgreeNotifications_Recipes;
        private bool _isAgreeNotifications_Events;
        private bool _isAgreeNotifications_FeaturedProducts;
        private bool _isAgreeNotifications_Promos;

        #endregion

        #region Properties

        public bool IsAgreeNotifications
        {
            get => _isAgreeNotifications;
            set
            {
                _isAgreeNotifications = value;

                OnPropertyChanged(nameof(IsAgreeNotifications));
                // The value cascades to every topic. Each topic setter raises its own change
                // notification, so the view refreshes all six switches.
                IsAgreeNotifications_BeautyTips = value;
                IsAgreeNotifications_Events = value;
                IsAgreeNotifications_FeaturedProducts = value;
                IsAgreeNotifications_Promos = value;
                IsAgreeNotifications_Recipes = value;
            }
        }
        public bool IsAgreeNotifications_BeautyTips
        {
            get => _isAgreeNotifications_BeautyTips;
            set
            {
                _isAgreeNotifications_BeautyTips = value;
                OnPropertyChanged(nameof(IsAgreeNotifications_BeautyTips));
            }
        }
        public bool IsAgreeNotifications_Recipes
        {
            get => _isAgreeNotifications_Recipes;
            set
            {
                _isAgreeNotifications_Recipes = value;
                OnPropertyChanged(nameof(IsAgreeNotifications_Recipes));
            }
        }
        public bool IsAgreeNotifications_Events
        {
            get => _isAgreeNotifications_Events;
            set
            {
                _isAgreeNotifications_Events = value;
                OnPropertyChanged(nameof(IsAgreeNotifications_Events));
            }
        }
        public bool IsAgreeNotifications_FeaturedProducts
        {
            get => _isAgreeNotifications_FeaturedProducts;
            set
            {
                _isAgreeNotifications_FeaturedProducts = value;
                OnPropertyChanged(nameof(IsAgreeNotifications_FeaturedProducts));
            }
        }
        public bool IsAgreeNotifications_Promos
        {
            get => _isAgreeNotifications_Promos;
            set
            {
                _isAgreeNotifications_Promos = value;
                OnPropertyChanged(nameof(IsAgreeNotifications_Promos));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Toggling the master resets all five topics to its new value, so any individual topic
        /// choices are lost.
        /// </summary>
        public ICommand CommandNotificationsTapped => new Command(() => IsAgreeNotifications = !IsAgreeNotifications);
        public ICommand CommandBeautyTipsTapped => new Command(() =>
        {
            // While the master is off, topic taps are ignored. The same guard is repeated in each
            // topic command below.
            if (IsAgreeNotifications)
            {
                IsAgreeNotifications_BeautyTips = !IsAgreeNotifications_BeautyTips;
            }
            });
        public ICommand CommandRecipesTapped => new Command(() =>
        {
            if (IsAgreeNotifications)
            {
                IsAgreeNotifications_Recipes = !IsAgreeNotifications_Recipes;
            }
            });
        public ICommand CommandEventsTapped => new Command(() =>
        {
            if (IsAgreeNotifications)
            {
                IsAgreeNotifications_Events = !IsAgreeNotifications_Events;
            }
            });
        public ICommand CommandFeaturedProductsTapped => new Command(() =>
        {
            if (IsAgreeNotifications)
            {
                IsAgreeNotifications_FeaturedProducts = !IsAgreeNotifications_FeaturedProducts;
            }
            });
        public ICommand CommandPromosTapped => new Command(() =>
        {
            if (IsAgreeNotifications)
            {
                IsAgreeNotifications_Promos = !IsAgreeNotifications_Promos;
            }
            });

        #endregion

        public ProfileNotificationPreferencesViewModel(INavigationService navigationService) : base(navigationService) { }

        #region Override Methods

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any other navigation data leaves all six flags at false, their default.
                if(navigationData is ProfileNotificationPreferencesViewModelParameter parameter)
                {
                    // The master must be assigned first because its setter overwrites every topic.
                    // The topic values from the parameter are then restored: a parameter with
                    // master true and Recipes false ends with Recipes false, not true.
                    IsAgreeNotifications = parameter.IsAgreeNotifications;
                    IsAgreeNotifications_BeautyTips = parameter.IsAgreeNotifications_BeautyTips;
                    IsAgreeNotifications_Events = parameter.IsAgreeNotifications_Events;
                    IsAgreeNotifications_FeaturedProducts = parameter.IsAgreeNotifications_FeaturedProducts;
                    IsAgreeNotifications_Promos = parameter.IsAgreeNotifications_Promos;
                    IsAgreeNotifications_Recipes = parameter.IsAgreeNotifications_Recipes;
                }

                return base.InitializeAsync(navigationData);
            }
                catch (Exception ex) {
                    ExceptionHandler.LogException(ex);
                    throw ex;
                }
        }

        /// <summary>
        /// Overrides back navigation so every return carries the current six flags. Any parameter
        /// the caller passes in is ignored.
        /// </summary>
        public override Task GoBackAsync(object parameter = null)
        {
            try
            {
                // Built from the properties at the moment of leaving, so it reflects every toggle
                // made on the page, including cascades from the master switch.
                var toBePassed = new ProfileNotificationPreferencesViewModelParameter
                {
                    IsAgreeNotifications = IsAgreeNotifications,
                    IsAgreeNotifications_Recipes = IsAgreeNotifications_Recipes,
                    IsAgreeNotifications_Events = IsAgreeNotifications_Events,
                    IsAgreeNotifications_FeaturedProducts = IsAgreeNotifications_FeaturedProducts,
                    IsAgreeNotifications_Promos = IsAgreeNotifications_Promos,
                    IsAgreeNotifications_BeautyTips = IsAgreeNotifications_BeautyTips
                };

                return base.GoBackAsync(toBePassed);
            }
                catch (Exception ex) {
                    ExceptionHandler.LogException(ex);
                    throw ex;
                }
        }

        #endregion
    }

    /// <summary>
    /// Plain carrier for the six flags, used both to open the preferences page and to return its
    /// edited values to the page that opened it.
    /// </summary>
    public class ProfileNotificationPreferencesViewModelParameter
    {
        public bool IsAgreeNotifications { get; set; }
        public bool IsAgreeNotifications_BeautyTips { get; set; }
        public bool IsAgreeNotifications_Recipes { get; set; }
        public bool IsAgreeNotifications_Events { get; set; }
        public bool IsAgreeNotifications_FeaturedProducts { get; set; }
        public bool IsAgreeNotifications_Promos { get; set; }
    }
}
