/*
 * Holds the address of one image for a page to show: when navigation passes a string,
 * InitializeAsync stores it in ImageURL, and the setter raises the change notification so the
 * bound view picks up the new address.
 */
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class ImageViewModel : ViewModelBase
    {
        #region Private Properties

        private string _imageURL;

        #endregion

        #region Public Properties

        public string ImageURL
        {
            get => _imageURL;
            set
            {
                _imageURL = value;
                OnPropertyChanged("ImageURL");
            }
        }
        #endregion

        public ImageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override Task InitializeAsync(object navigationData)
        {
            // Any other navigation data, including null, leaves ImageURL at its previous value.
            if (navigationData is string str)
                ImageURL = str;

            return base.InitializeAsync(navigationData);
        }
    }
}
