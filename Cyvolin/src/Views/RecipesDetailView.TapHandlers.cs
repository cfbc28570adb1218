/*
 * Handles taps on the recipe detail page: a tapped product card opens its media URL in an
 * ImageViewModel modal, while the other taps and the button run the view model's like command.
 * Each handler casts BindingContext to RecipesDetailViewModel, so the page needs that view model
 * bound.
 */
using System;
using Cyvolin.ViewModels;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    public partial class RecipesDetailView : JalteTo.Mobile.Core.Base.ContentPageBase
    {

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Any other sender or binding gives a null URL, so nothing opens.
                var mediaUrl = ((sender as PancakeView)?.BindingContext as Models.RecipeProduct)?.Product_MediaURL;
                if (!string.IsNullOrEmpty(mediaUrl))
                    await (this.BindingContext as RecipesDetailViewModel).NavigateToModalAsync<ImageViewModel>(mediaUrl);
            }
            catch (Exception ex)
            {
                // The exception is logged as JSON, then rethrown unchanged.
                Console.WriteLine(JsonConvert.SerializeObject(ex));
                throw;
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            (this.BindingContext as RecipesDetailViewModel).CommandLikeTapped.Execute(null);
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Button_Clicked ignores its arguments, so placeholder ones suffice.
            Button_Clicked(new object(), new EventArgs());
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            (this.BindingContext as RecipesDetailViewModel).CommandLikeTapped.Execute(null);
        }
    }
}
