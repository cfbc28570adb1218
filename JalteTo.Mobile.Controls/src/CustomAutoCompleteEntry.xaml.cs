/*
 * A search-and-pick view: it takes the caller's view model and a list of models, fills each
 * model's display text from a named property, and shows the list in a collection view that narrows
 * as the user types. Picking an item, or pressing Enter in the search box, sends the chosen model
 * back through the view model's GoBackAsync. On Enter, if no item's text equals the typed text
 * (ignoring case and outer spaces), the typed text itself is sent back. DataSource is filled on
 * the main thread only after SetDataSource returns, so filtering and the Enter lookup rely on that
 * queued work having run.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Models.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteTo.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomAutoCompleteEntry : ContentView
    {
        /// <summary>
        /// Full list with display text already set. Filtering reads from it, and it is shown again
        /// when the search box is cleared; only SetDataSource assigns it.
        /// </summary>
        public List<BaseModel> DataSource;

        /// <summary>
        /// Receives every result through GoBackAsync and also serves as the view's BindingContext.
        /// </summary>
        ViewModelBase CallerViewModel;

        /// <summary>
        /// Name of the property read by reflection to fill PickerDisplayText.
        /// </summary>
        string DisplayMemberPath;

        DataTemplate DataTemplate;

        /// <summary>
        /// Builds the XAML only: no data, view model or event handlers are wired here, so typing
        /// and selecting have no effect through this constructor.
        /// </summary>
        public CustomAutoCompleteEntry()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public CustomAutoCompleteEntry(ViewModelBase callerViewModel, IEnumerable<BaseModel> dataSource, string displayMemberPath, DataTemplate dataTemplate = null)
        {
            try
            {
                InitializeComponent();

                DisplayMemberPath = displayMemberPath;
                // With no template given, each item shows its PickerDisplayText in a vertically
                // centred label, inside a grid padded 6 left and right and 12 top and bottom.
                if (dataTemplate == null)
                {
                    dataTemplate = new DataTemplate(() =>
                    {
                        Label label = new Label()
                        {
                            VerticalOptions = LayoutOptions.Center
                        };
                        label.SetBinding(Label.TextProperty, nameof(BaseModel.PickerDisplayText));
                        Grid grid = new Grid()
                        {
                            Padding = new Thickness(6, 12)
                        };
                        grid.Children.Add(label);
                        return grid;
                    });
                }
                this.DataTemplate = dataTemplate;
                // Assign the data template to the collection view.
                this.collectionView.ItemTemplate = this.DataTemplate;
                SetDataSource(dataSource);
                //BindingContext
                this.CallerViewModel = callerViewModel;
                this.BindingContext = callerViewModel;

                //subscribe to events
                this.collectionView.SelectionChanged -= CollectionView_SelectionChanged;
                this.collectionView.SelectionChanged += CollectionView_SelectionChanged;

                this.txtSearch.TextChanged -= TxtSearch_TextChanged;
                this.txtSearch.TextChanged += TxtSearch_TextChanged;

                this.txtSearch.Completed -= TxtSearch_Completed;
                this.txtSearch.Completed += TxtSearch_Completed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void TxtSearch_Completed(object sender, EventArgs e)
        {
            try
            {
                // Null text becomes empty and outer spaces are dropped, so "  Pune " is searched
                // as "Pune".
                string searchText = (txtSearch.Text ?? string.Empty).Trim();
                // Item text is trimmed and both sides are upper-cased, so "pune" matches an item
                // shown as "Pune "; if several items match, the first one in the list is used.
                BaseModel exactMatch = DataSource.Where(x => x.PickerDisplayText.Trim().ToUpper() == searchText.ToUpper()).FirstOrDefault();
                if (exactMatch != null)
                    await CallerViewModel.GoBackAsync(exactMatch);
                else
                    await CallerViewModel.GoBackAsync(searchText);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public void SetDataSource(IEnumerable<BaseModel> dataSource)
        {
            try
            {
                // The list is built on the main thread after this method returns, so DataSource
                // stays null until then, and errors thrown inside the callback are handled there,
                // out of reach of the try/catch here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // A null source leaves the current DataSource and displayed items
                        // unchanged.
                        if (dataSource != null)
                        {
                            dataSource = dataSource.Select(x =>
                                        {
                                            // Reads the property named by DisplayMemberPath through
                                            // reflection and stores it in PickerDisplayText, which the
                                            // default template, the filter and the exact-match lookup
                                            // all use. A name that is not a property, or a null value,
                                            // throws and is handled below.
                                            x.PickerDisplayText = x.GetType().GetProperty(DisplayMemberPath).GetValue(x, null).ToString();
                                            return x;
                                        }).ToList();
                            this.DataSource = dataSource.ToList();
                            this.collectionView.ItemsSource = this.DataSource;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.DataSource == null)
                    return;
                var newTextValue = e.NewTextValue;
                // Empty or whitespace-only text shows the whole list again.
                if (String.IsNullOrWhiteSpace(newTextValue))
                {
                    this.collectionView.ItemsSource = this.DataSource;

                }
                else
                {
                    // Case-insensitive substring match, so "un" keeps "Pune" and "Sundar". The
                    // typed text is not trimmed here, unlike on Enter, so " un" does not match
                    // "Pune".
                    this.collectionView.ItemsSource = this.DataSource.Where(p => p.PickerDisplayText.ToLower().Contains(newTextValue.ToLower())).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selections are acted on only in single-selection mode; in other modes this
                // handler does nothing.
                if (this.collectionView.SelectionMode == SelectionMode.Single)
                {
                    if (e.CurrentSelection != null)
                    {
                        // In single mode the one selected item is at index 0 and is passed back as
                        // the result.
                        var selectedItem = e.CurrentSelection[0];
                        await this.CallerViewModel.GoBackAsync(selectedItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
