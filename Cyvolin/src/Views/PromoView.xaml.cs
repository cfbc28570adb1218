/*
 * Code-behind for the promo page: the constructor assigns item templates to three collection
 * views, the back button closes an open search bar before leaving, and tap handlers forward the
 * tapped item's binding context to the page's view model. Every handler casts ViewModelBase to
 * PromoViewModel and passes any exception to ExceptionHandler.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoView : ContentPageBase
    {
        public PromoView()
        {
            try
            {
                InitializeComponent();
                // The lambda runs once per item, building a fresh loader that is given this page
                // as root.
                collectionPromos.ItemTemplate = new DataTemplate(() => new PromoCardTemplateLoader { root = this }.LoadDataTemplate());
                collectionOutletPromos.ItemTemplate = OutletPromoTemplate;
                collectionCategories.ItemTemplate = ProductOnlineCategoryTemplate;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Returning true consumes the back press, so an open search bar is closed and the
                // page stays. Otherwise the default back behaviour applies.
                if ((ViewModelBase as PromoViewModel).IsSearchVisible)
                {
                    (ViewModelBase as PromoViewModel).IsSearchVisible = false;

                    return true;
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // Returning false after an error leaves the back press unhandled.
                return false;
            }
        }

        void OnOutletPromoSelected(System.Object sender, System.EventArgs e)
        {
            try
            {             
                // Focus is dropped from the search entry before the tapped item, read from the
                // sender's BindingContext, is passed on.
                entrySearch.Unfocus();
                (ViewModelBase as PromoViewModel).OnOutletPromoSelected((sender as View).BindingContext as OutletPromo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void OnProductOnlineCategorySelected(System.Object sender, System.EventArgs e)
        {
            try
            {
                entrySearch.Unfocus();
                (ViewModelBase as PromoViewModel).OnProductOnlineCategorySelected((sender as View).BindingContext as ProductOnlineCategory);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void ToolbarSearch_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                (ViewModelBase as PromoViewModel).OnSearchTapped();
                // The flag is read after OnSearchTapped, so the entry is focused only when the
                // search bar ends up visible.
                if ((ViewModelBase as PromoViewModel).IsSearchVisible)
                {
                    entrySearch.Focus();
                }                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
