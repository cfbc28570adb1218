/*
 * Code-behind for a recipes page that relays its UI events to a RecipesViewModel and keeps the
 * search entry's focus in step with it. Each handler sends exceptions to ExceptionHandler instead
 * of letting them escape.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using System;
using Xamarin.Forms.Xaml;
using Cyvolin.ViewModels;
using Cyvolin.Models;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipesView : ContentPageBase
    {
        public RecipesView()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the XAML-declared controls exist only once it
            // has run.
            collectionCategories.ItemTemplate = CategoryTemplate;
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // While search is open, the back press closes it instead of leaving the page.
                if ((this.ViewModelBase as RecipesViewModel).IsSearchVisible)
                {
                    (this.ViewModelBase as RecipesViewModel).IsSearchVisible = false;

                    // Returning true marks the press as handled, so the page stays.
                    return true;
                }

                return base.OnBackButtonPressed();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                // On failure the press is reported as unhandled.
                return false;
            }
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            try
            {
                // The search entry loses focus before the tapped item's bound Category is handed
                // to the view model.
                this.entrySearch.Unfocus();
                (this.ViewModelBase as RecipesViewModel).OnCategorySelected((sender as Xamarin.Forms.View).BindingContext as Category);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void ToolbarSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                (this.ViewModelBase as RecipesViewModel).OnSearchTapped();

                // Read after OnSearchTapped has toggled the state, so the entry is focused only
                // when search has just become visible.
                if ((this.ViewModelBase as RecipesViewModel).IsSearchVisible)
                {
                    this.entrySearch.Focus();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
