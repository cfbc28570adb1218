/*
 * Shows one event, fetched again from the event service by its ID, and splits its media into
 * images and links. The image setter picks the layout: one image goes to SingleImage, two or more
 * show the carousel, and none shows neither. Tapping the location opens the platform map at the
 * event's coordinates, and tapping a media item opens an image page, the browser or a matching
 * app, depending on its type. Both taps share IsBusy, so only one runs at a time.
 */
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Cyvolin.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Cyvolin.ViewModels
{
    public class EventDetailViewModel : ViewModelBase
    {
        #region Properties

        private Event _event;
        private ObservableCollection<EventMedia> _eventImageSource;
        private bool _isCarouselVisible;
        private EventMedia _singleImage;
        private ObservableCollection<EventMedia> _eventLinksSource;
        private readonly IEventService EventService;

        public Event Event
        {
            get { return _event; }
            set
            {
                _event = value;
                OnPropertyChanged("Event");
            }
        }

        public ObservableCollection<EventMedia> EventImageSource
        {
            get { return _eventImageSource; }
            set
            {
                _eventImageSource = value;
                OnPropertyChanged("EventImageSource");
                // Both are reset on every assignment so the layout follows only the new list.
                // Example: 3 images show the carousel with SingleImage null; 1 image sets
                // SingleImage and hides the carousel; null or empty shows neither.
                IsCarouselVisible = false;
                SingleImage = null;
                if (value != null && value.Count > 0)
                {
                    if (value.Count == 1)
                        SingleImage = value[0];
                    else
                        IsCarouselVisible = true;
                }

            }
        }

        public ObservableCollection<EventMedia> EventLinksSource
        {
            get { return _eventLinksSource; }
            set
            {
                _eventLinksSource = value;
                OnPropertyChanged("EventLinksSource");
                
            }
        }

        public bool IsCarouselVisible
        {
            get { return _isCarouselVisible; }
            set
            {
                _isCarouselVisible = value;
                OnPropertyChanged("IsCarouselVisible");
            }
        }

        public EventMedia SingleImage
        {
            get { return _singleImage; }
            set
            {
                _singleImage = value;
                OnPropertyChanged("SingleImage");
            }
        }

        #endregion

        #region Commands

        public ICommand CommandLocationTapped
        {
            get { return new Command(() => OnLocationTapped()); }
        }

        public ICommand CommandMediaTapped
        {
            get { return new Command<EventMedia>((param) => OnEventMediaTapped(param)); }
        }

        #endregion

        #region Constructor

        public EventDetailViewModel(INavigationService navigationService, IEventService eventService)
                : base(navigationService)
        {
            EventService = eventService;
            // Starts with an empty list, so the page opens with neither image layout.
            EventImageSource = new ObservableCollection<EventMedia>();
        }

        #endregion

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                var eventObj = navigationData as Event;
                if (eventObj != null)
                {
                    // Only the ID is used, and the event is fetched from the service; the call is
                    // not awaited.
                    LoadEvent(eventObj.EventID);
                }

                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async void LoadEvent(int eventID)
        {
            try
            {
                // Cleared first, so the previous event and its images don't show during the fetch.
                Event = null;
                EventImageSource = null;

                IsLoading = true;

                // On a null result both media lists are left as they are, and the images stay
                // null.
                Event = await EventService.GetItemLiveAsync(eventID);
                if (Event != null && Event.EventMedias != null)
                {
                    // Image media goes to the images; every other type is listed as a link.
                    var images = Event.EventMedias.Where(x => x.SystemMediaTypeID == (int)Enumerations.SystemMediaType.Image).ToList();
                    EventImageSource = new ObservableCollection<EventMedia>(images);
                }
                if (Event != null && Event.EventMedias != null)
                {
                    // Links are every media item whose type is not Image, so together with the
                    // images they cover all the event's media.
                    var links = Event.EventMedias.Where(x => x.SystemMediaTypeID != (int)Enumerations.SystemMediaType.Image).ToList();
                    EventLinksSource = new ObservableCollection<EventMedia>(links);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async void OnLocationTapped()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // The map pin is labelled with the event's location text.
                var options = new MapLaunchOptions
                {
                    Name = Event.Location
                };

                await Map.OpenAsync(Event.Latitude.Value, Event.Longitude.Value, options);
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

        async void OnEventMediaTapped(EventMedia param)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                // Types not listed here do nothing.
                switch (param.SystemMediaType)
                {
                    case Enumerations.SystemMediaType.Image:
                        // Images open in a modal image page that receives the URL.
                        await this.NavigateToModalAsync<ImageViewModel>(param.MediaURL);
                        break;                    
                    case Enumerations.SystemMediaType.URL:
                        await Browser.OpenAsync(param.MediaURL);
                        break;
                    case Enumerations.SystemMediaType.Facebook_URL:
                    case Enumerations.SystemMediaType.YouTube_URL:
                    case Enumerations.SystemMediaType.Instagram_URL:
                        // Social links open in an app when the launcher reports one can handle the
                        // URL, and in the browser otherwise.
                        if (await Launcher.CanOpenAsync(param.MediaURL))
                            await Launcher.OpenAsync(param.MediaURL);
                        else
                            await Browser.OpenAsync(param.MediaURL);
                        break;
                    default:
                        break;
                }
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
