/*
 * Relays page events to the FeaturedProductViewModel behind ViewModelBase, casting it on each use.
 * A search tap is handled first, and the search entry is focused only if search is visible
 * afterwards. A category tap unfocuses the entry and passes the tapped item's
 * ProductOnlineCategory binding context on. Any exception in either handler goes to
 * ExceptionHandler.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeaturedProductView : ContentPageBase
    {
        public FeaturedProductView()
        {
            InitializeComponent();
        }

        private void ToolbarSearch_Clicked(object sender, System.EventArgs e)
        {
            try 
            {
                ((FeaturedProductViewModel)ViewModelBase).OnSearchTapped();

                // Visibility is read only after OnSearchTapped runs, so focus follows the state
                // that the tap produced.
                if(((FeaturedProductViewModel)ViewModelBase).IsSearchVisible)
                {
                    entrySearch.Focus();
                }
            }
            catch (Exception ex)
            { 
                ExceptionHandler.HandleException(ex);
            }
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            try
            {
                // Focus leaves the search entry before the view model receives the selected
                // category.
                entrySearch.Unfocus();
                ((FeaturedProductViewModel)ViewModelBase).OnCategorySelected((sender as View).BindingContext as ProductOnlineCategory);
            }
            catch (Exception ex)
            { ExceptionHandler.HandleException(ex); }
        }
    }
}
