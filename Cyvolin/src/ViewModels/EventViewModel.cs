/*
 * Pages the event list from the event service. A full load, from pull-to-refresh or from appearing
 * when there has been no full load yet or the last one is over an hour old, restarts at Skip 0 and
 * replaces the list; load-more appends the page that starts at Skip. RemainingItemsThreshold is -1
 * while there is nothing more to load, and 5 once a first page holds more than five events; an
 * empty later page sets it back to -1. IsBusy lets only one load run at a time and also blocks
 * taps during a load.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyvolin.ViewModels
{
    public class EventViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Threshold set once the first page holds more than this many events.
        /// </summary>
        public const int DefaultRemainingItemsThreshold = 5;
        /// <summary>
        /// Compared with the list size in CommandLoadMore; the page size itself comes from the
        /// service.
        /// </summary>
        public const int DefaultTake = 30;
        private readonly IEventService EventService;

        private ObservableCollection<Event> _events;

        public ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged("Events");
            }
        }

        public ICommand CommandEventTapped
        {
            get { return new Command<Event>((param) => OnEventTapped(param)); }
        }

        public ICommand CommandPullToRefresh
        {
            // Pull-to-refresh does a full reload; LoadEvents clears IsRefreshingData when done.
            get { return new Command(() => LoadEvents(true)); }
        }

        private bool _isRefreshingData;

        public bool IsRefreshingData
        {
            get { return _isRefreshingData; }
            set
            {
                _isRefreshingData = value;
                OnPropertyChanged("IsRefreshingData");
            }
        }

        /// <summary>
        /// Time of the last load that started at Skip 0, read by OnViewAppearing.
        /// </summary>
        public DateTimeOffset? LastForceRefresh { get; set; }
        public int Skip { get; set; }

        private int _remainingItemsThreshold;

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set
            {
                _remainingItemsThreshold = value;
                OnPropertyChanged("RemainingItemsThreshold");
            }
        }

        public ICommand CommandLoadMore
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Fewer events than DefaultTake means the first page was not full, so no
                        // request is made. Example: 12 events loaded, nothing fetched.
                        if (Events == null || Events.Count < DefaultTake)
                            return;

                        LoadEvents(false);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
        }

        private bool _isLoadingEvents;

        public bool IsLoadingEvents
        {
            get { return _isLoadingEvents; }
            set
            {
                _isLoadingEvents = value;
                OnPropertyChanged("IsLoadingEvents");
            }
        }
        #endregion

        public EventViewModel(INavigationService navigationService,
            IEventService eventService)
            : base(navigationService)
        {
            try
            {
                // -1 until a first page shows there is more to scroll to.
                RemainingItemsThreshold = -1;
                EventService = eventService;
                Events = new ObservableCollection<Event>();
                Skip = 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override void OnViewAppearing()
        {
            try
            {
                base.OnViewAppearing();

                // Example: last full load at 10:00; appearing at 10:30 keeps the list, appearing
                // at 11:05 reloads it.
                if (LastForceRefresh == null || LastForceRefresh.Value.AddHours(1) < DateTimeOffset.Now)
                    LoadEvents(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void LoadEvents(bool cleanAll)
        {
            // A call made while a load is running is dropped, not queued.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                IsLoadingEvents = true;

                if (cleanAll)
                {
                    // A full load restarts paging from the first event.
                    Skip = 0;
                    RemainingItemsThreshold = -1;
                }

                var liveEvents = await EventService.GetItemsLiveAsync(Skip, false);
                if (liveEvents != null)
                {
                    if (Skip == 0)
                    {
                        // Skip 0 replaces the list and stamps the time of the full load; later
                        // pages are appended.
                        Events = new ObservableCollection<Event>(liveEvents);
                        LastForceRefresh = DateTimeOffset.Now;
                        if (Events.Count > DefaultRemainingItemsThreshold)
                            RemainingItemsThreshold = DefaultRemainingItemsThreshold;
                    }
                    else
                    {
                        // An empty later page marks the end of the list.
                        if (liveEvents.Count == 0)
                            RemainingItemsThreshold = -1;

                        foreach (var event_ in liveEvents)
                            Events.AddOrReplace(event_);
                    }

                    // The next page starts after the events already loaded.
                    Skip = Events.Count;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                // Clearing this here ends the refresh indicator whichever path started the load.
                IsRefreshingData = false;
                IsLoadingEvents = false;
            }
        }

        async void OnEventTapped(Event param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await this.NavigateToAsync<EventDetailViewModel>(param);
                // Recorded only after the navigation finishes without throwing.
                Functions.Analytics_TrackEvent("Event");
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
    }
}
