/*
 * Lets the user pick a day, a month and an optional year, and returns the choice as a
 * DatePickerResult. The year and month setters rebuild the Days list for that pair, keeping the
 * selected day only when the new list still holds it. A date without a year carries the
 * SqlDateTime minimum year as a marker both ways: an incoming date with that year leaves the year
 * empty, and accepting with no year fills it in. Discarding returns null instead of a result.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Models;
using JalteTo.Mobile.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class DatePickerViewModel : ViewModelBase
    {
        #region Properties

        private ObservableCollection<Month> _months;
        private ObservableCollection<int> _days;
        private ObservableCollection<int> _years;

        private Month _selectedMonth;
        private int? _selectedYear;
        private int? _selectedDay;

        public ObservableCollection<Month> Months
        {
            get { return _months; }
            set
            {
                _months = value;
                OnPropertyChanged("Months");
            }
        }

        public ObservableCollection<int> Days
        {
            get { return _days; }
            set
            {
                _days = value;
                OnPropertyChanged("Days");
            }
        }

        public ObservableCollection<int> Years
        {
            get { return _years; }
            set
            {
                _years = value;
                OnPropertyChanged("Years");
            }
        }

        public Month SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                _selectedMonth = value;
                OnPropertyChanged("SelectedMonth");
                // Every month change rebuilds Days, including the null set by Clear.
                RefreshDaysSource();
            }
        }

        public int? SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                _selectedYear = value;
                OnPropertyChanged("SelectedYear");
                // The year is passed with the month to GetDaysSource, so changing it also rebuilds
                // Days.
                RefreshDaysSource();
            }
        }

        public int? SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                _selectedDay = value;
                OnPropertyChanged("SelectedDay");
            }
        }

        public ICommand CommandClearYear
        {
            // Clears only the year; the setter rebuilds Days, and the day survives if the new list
            // still holds it.
            get { return new Command(() => SelectedYear = null); }
        }

        public ICommand CommandClear
        {
            get { return new Command(() => Clear()); }
        }

        public ICommand CommandAccept
        {
            get { return new Command(() => Accept()); }
        }

        public ICommand CommandDiscard
        {
            get { return new Command(() => Discard()); }
        }
        #endregion

        public DatePickerViewModel(INavigationService navigationService)
                : base(navigationService)
        {
            try
            {
                // Years run from 1900 up to the current year, as built by GetYearsSouce.
                int startYear = 1900;
                int endYear = DateTime.Now.Date.Year;
                Years = new ObservableCollection<int>(Functions.GetYearsSouce(startYear, endYear));
                Months = new ObservableCollection<Month>(Functions.GetMonthsSouce());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                // Clear first, so a selection from an earlier opening doesn't carry over.
                Clear();

                if (navigationData is DateTime)
                {
                    var selectedDate = (DateTime)navigationData;
                    // The marker year stands for "no year" and leaves SelectedYear null.
                    if (selectedDate.Year != System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year)
                        SelectedYear = selectedDate.Year;

                    SelectedMonth = Months.Where(x => x.ID == selectedDate.Month).FirstOrDefault();
                    // The day is set last, after the month setter has rebuilt Days and reset the
                    // day, so that refresh can't drop it.
                    SelectedDay = selectedDate.Day;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return base.InitializeAsync(navigationData);
        }

        public async void Accept()
        {
            try
            {
                var result = new DatePickerResult();
                // Date is set only when both day and month are chosen; otherwise a result with a
                // null Date is still returned, unlike Discard, which returns null.
                if (SelectedDay != null && SelectedMonth != null)
                {
                    // Example: day 5, month 3, no year gives 5 March of the SqlDateTime minimum
                    // year, the same marker InitializeAsync reads back as "no year".
                    int year = SelectedYear ?? System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year;
                    result.Date = new DateTime(year, SelectedMonth.ID, SelectedDay.Value);
                }

                await GoBackAsync(result);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public void Clear()
        {
            try
            {
                // Each setter here triggers a refresh; once the month is null, Days becomes the
                // list from GetDaysSource() with no arguments and the day is reset.
                SelectedYear = null;
                SelectedMonth = null;
                SelectedDay = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void Discard()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await GoBackAsync(null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        void RefreshDaysSource()
        {
            try
            {
                if (SelectedMonth != null)
                {
                    var daysSource = Functions.GetDaysSource(SelectedMonth.ID, SelectedYear);

                    int? selectedDay = null;
                    // The day is kept only if the new list contains it. Example: day 31 chosen,
                    // then a month whose list lacks 31 is picked, and SelectedDay becomes null.
                    if (SelectedDay != null && daysSource.Contains(SelectedDay.Value))
                    {
                        selectedDay = SelectedDay;
                    }

                    // Days is replaced before SelectedDay, so the view has the matching list when
                    // the selection changes.
                    Days = new ObservableCollection<int>(daysSource);
                    SelectedDay = selectedDay;
                }
                else
                {
                    Days = new ObservableCollection<int>(Functions.GetDaysSource());
                    SelectedDay = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }

    /// <summary>
    /// Return value of Accept; a null Date means the user accepted without a full day and month.
    /// </summary>
    public class DatePickerResult
    {
        public DateTime? Date { get; set; }
    }
}
