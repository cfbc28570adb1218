/*
 * Builds the list item templates for promo search results: each item is a padded grid holding one
 * label bound to a named property, with the given tap handler attached.
 */
using Microsoft.AppCenter.Analytics;
using JalteTo.Mobile.Core.Base;
using Cyvolin.ViewModels;
using System;
using Xamarin.Forms;

namespace Cyvolin.Views
{
    public partial class PromoView : ContentPageBase
    {
        /// <summary>
        /// Each read of this property yields a new DataTemplate.
        /// </summary>
        private DataTemplate OutletPromoTemplate => new DataTemplate(() => CreateItemCell("Name", OnOutletPromoSelected));

        private DataTemplate ProductOnlineCategoryTemplate => new DataTemplate(() => CreateItemCell("Description", OnProductOnlineCategorySelected));

        private View CreateItemCell(string textPath, EventHandler tapped)
        {
            var grid = new Grid { Padding = GetStaticResource<Thickness>("PaddingEntry") };

            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            grid.GestureRecognizers.Add(tap);

            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            // Unlike the one-time padding lookup, a dynamic resource follows later changes to
            // LargeSize.
            label.SetDynamicResource(Label.FontSizeProperty, "LargeSize");
            grid.Children.Add(label);

            return grid;
        }

        private T GetStaticResource<T>(string key)
        {
            // Page resources take precedence over application ones; a key missing from both makes
            // the application indexer throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
