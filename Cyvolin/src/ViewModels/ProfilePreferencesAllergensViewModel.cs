/*
 * View model for a screen where the user edits allergen or preference mappings and returns the
 * edited list to the previous page. InitializeAsync accepts either a profile type, which starts a
 * live fetch, or an existing mapping list, whose items are passed through Clone() before use. Type
 * decides the title, the hint and whether the "none" checkbox shows. The mapping setter and
 * IsAllergensNone are coupled: assigning the collection recomputes the flag, and setting the flag
 * to true deactivates every item.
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
using static Cyvolin.Enumerations;
using Cyvolin.Models;
using Cyvolin.Services;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class ProfilePreferencesAllergensViewModel : ViewModelBase
    {
        public ProfilePreferencesAllergensViewModel(INavigationService navigationService, IUserProductProfileMappingService userProductProfileMappingService) : base(navigationService)
        {
            UserProductProfileMappingService = userProductProfileMappingService;
        }

        private ObservableCollection<UserProductProfileMapping> _productProfileMapping;
        public ObservableCollection<UserProductProfileMapping> ProductProfileMapping
        {
            get => _productProfileMapping;
            set
            {
                _productProfileMapping = value;

                // Type is read here, so it must be set before the collection is assigned;
                // InitializeAsync does that. For example, with Type Allergen and three allergen
                // items all inactive, the count is 0 and the flag becomes true. A null value or a
                // non-allergen Type gives false.
                if (Type == SystemProductProfileType.Allergen && value != null && value.Where(x => x.IsActive == true && x.SystemProductProfileTypeID == (int)SystemProductProfileType.Allergen).Count() == 0)
                {
                    IsAllergensNone = true;
                }
                else
                {
                    IsAllergensNone = false;
                }
                OnPropertyChanged(nameof(ProductProfileMapping));
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public ICommand CommandAccept => new Command(() => OnAccept());

        private async void OnAccept()
        {
            // Repeated taps are ignored while a previous accept is still navigating.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // The edited collection is handed back as the navigation result.
                await GoBackAsync(ProductProfileMapping);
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

        public SystemProductProfileType Type { get; set; }

        private bool _isCheckboxNoneVisible = false;
        public bool IsCheckboxNoneVisible
        {
            get => _isCheckboxNoneVisible;
            set
            {
                _isCheckboxNoneVisible = value;
                OnPropertyChanged(nameof(IsCheckboxNoneVisible));
            }
        }

        private bool _isAllergensNone = false;
        public bool IsAllergensNone
        {
            get => _isAllergensNone;
            set
            {
                _isAllergensNone = value;

                // Only a true value changes the items, setting IsActive to false on every entry
                // whatever its type ID. Setting false leaves the items as they are.
                if (value == true && ProductProfileMapping != null)
                {
                    foreach (var item in ProductProfileMapping)
                    {
                        item.IsActive = false;
                    }
                }
                OnPropertyChanged(nameof(IsAllergensNone));
            }
        }

        /// <summary>
        /// Each tap flips the flag, so a tap that turns it on also clears all items through the
        /// setter above.
        /// </summary>
        public ICommand CommandAllergensNoneTapped => new Command(() => { IsAllergensNone = !IsAllergensNone; });

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _hintText;
        public string HintText
        {
            get => _hintText;
            set
            {
                _hintText = value;
                OnPropertyChanged(nameof(HintText));
            }
        }

        private readonly IUserProductProfileMappingService UserProductProfileMappingService;

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // LoadUserProductMapping is async void and is not awaited. The switch below runs
                // at once with the new Type, and the list arrives later.
                if (navigationData is SystemProductProfileType)
                {
                    Type = (SystemProductProfileType)navigationData;
                    LoadUserProductMapping();
                }

                // An empty list is ignored here, so Type keeps its previous value, and the title and
                // hint below follow that value.
                if (navigationData is List<UserProductProfileMapping> userProductProfileMappings && userProductProfileMappings.Count() > 0)
                {
                    // Type comes from the first item only, so a mixed list is treated as that
                    // item's type.
                    Type = (SystemProductProfileType)userProductProfileMappings[0].SystemProductProfileTypeID;
                    ProductProfileMapping = new ObservableCollection<UserProductProfileMapping>(userProductProfileMappings.Select(x => x.Clone()));
                }

                // Any other Type leaves Title, HintText and the checkbox visibility unchanged.
                switch (Type)
                {
                    case SystemProductProfileType.Preference:
                        Title = "Preferences".Translate();
                        IsCheckboxNoneVisible = false;
                        HintText = "HintPreferences".Translate();
                        break;
                    case SystemProductProfileType.Allergen:
                        Title = "Allergens".Translate();
                        IsCheckboxNoneVisible = true;
                        HintText = "HintAllergens".Translate();
                        break;
                    default:
                        break;
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void LoadUserProductMapping()
        {
            try
            {
                // IsLoading is cleared in the finally block, so it resets on every path, including
                // the early return.
                IsLoading = true;

                List<UserProductProfileMapping> mappings = null;

                try
                {
                    // The fetch uses the Type assigned just before this method was called.
                    mappings = await UserProductProfileMappingService.GetItemsLiveAsync(Type);
                }
                catch (Exception ex)
                {
                    // A failure is reported here and leaves mappings null, which leads to the
                    // early return below.
                    ExceptionHandler.HandleException(ex);
                }

                // A null result (the fetch threw and was reported, or the server sent no body) closes
                // the screen instead of showing an empty list.
                if (mappings == null)
                {
                    await GoBackAsync();
                    return;
                }

                // An empty result leaves ProductProfileMapping as it was, possibly null, so
                // IsAllergensNone is not recomputed.
                if (mappings.Count > 0)
                    ProductProfileMapping = new ObservableCollection<UserProductProfileMapping>(mappings);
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
    }
}
