using JalteTo.Mobile.Core.Base;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    /// <summary>
    /// Page for choosing food preferences or allergens; ProfilePreferencesAllergensViewModel is
    /// attached by ViewModelLocator.AutoWireViewModel in the XAML.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePreferencesAllergensView : ContentPageBase
    {
        public ProfilePreferencesAllergensView()
        {
            InitializeComponent();
        }
    }
}
