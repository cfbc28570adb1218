using JalteTo.Mobile.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipesDetailView : ContentPageBase
    {
        /// <summary>
        /// Layout comes from the paired XAML file, compiled at build time by XamlCompilation.
        /// </summary>
        public RecipesDetailView()
        {
            // Must run first; it builds the controls that named fields refer to.
            InitializeComponent();
            // Each step shows its name, its text (product names tappable) and its media.
            BindableLayout.SetItemTemplate(stackSteps, new DataTemplate(CreateRecipeSectionView));
            // Each product shows its photo and name; a tap opens its product page.
            BindableLayout.SetItemTemplate(stackProducts, new DataTemplate(LoadRecipeProductTemplate));
        }
    }
}
