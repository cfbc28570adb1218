/*
 * Fetches events from the api/EventMobile route in pages, optionally limited to a top-ten list,
 * through the base class's parameterised fetch.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class EventService : BaseDataService<Event> , IEventService
    {
        public EventService(IRequestProvider requestProvider) : base(requestProvider, "api/EventMobile")
        {

        }

        public async Task<List<Event>> GetItemsLiveAsync(int skip, bool isTop10)
        {
            try
            {
                // The flag is sent as lowercase "true" or "false", and skip as its decimal text,
                // both after the GetRange action. For example, skip 20 with isTop10 set gives "20"
                // and "true".
                string sIsTop10 = "false";
                if (isTop10)
                    sIsTop10 = "true";

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "GetRange");

                var result = await GetItemsLiveAsync_WithParams(uri, $"{skip}", sIsTop10);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

    }
}
