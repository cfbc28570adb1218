/*
 * Code-behind for a page with a category collection and a search entry; it forwards taps and the
 * back button to BeautyTipsViewModel, whose IsSearchVisible flag decides whether search is shown.
 * Every handler reports exceptions through HandleException instead of letting them escape.
 */
using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Xamarin.Forms.Xaml;


namespace Cyvolin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeautyTipsView : ContentPageBase
    {
        public BeautyTipsView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which is what assigns the named
            // collectionCategories element.
            collectionCategories.ItemTemplate = CreateCategoryTemplate();
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                if ((this.ViewModelBase as BeautyTipsViewModel).IsSearchVisible)
                {
                    (this.ViewModelBase as BeautyTipsViewModel).IsSearchVisible = false;
                    // Returning true marks the press as handled, so closing search does not also
                    // leave the page.
                    return true;
                }

                return base.OnBackButtonPressed();
            } 
            catch (Exception ex)
            {
                ex.HandleException();
                // False leaves the back press unhandled.
                return false;
            }
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            try
            {
                // Dropping focus first dismisses any open keyboard; the tapped view's
                // BindingContext is the selected Category.
                this.entrySearch.Unfocus();
                ((BeautyTipsViewModel)this.ViewModelBase).OnCategorySelected((sender as Xamarin.Forms.View).BindingContext as Category);
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        private void ToolbarSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                ((BeautyTipsViewModel)this.ViewModelBase).OnSearchTapped();

                // Reads the flag after OnSearchTapped toggles it, so focus is given only when
                // search has just opened.
                if (((BeautyTipsViewModel)this.ViewModelBase).IsSearchVisible)
                {
                    this.entrySearch.Focus();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }
    }
}
