/*
 * Fetches gift items from the api/giftitem route in pages. It posts a body whose only set field is
 * Skip to the list action through the inherited request provider, then logs and rethrows any
 * failure.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class GiftItemService : BaseDataService<GiftItem>, IGiftItemService
    {
        public GiftItemService(IRequestProvider requestProvider) : base(requestProvider, "api/giftitem")
        {

        }

        public async Task<List<GiftItem>> GetItemsLiveAsync_List(int skip = 0)
        {
            try
            {
                // Only Skip is filled, and every other field keeps its default, so this call
                // applies no filter. A skip of 0 asks for the first page.
                RequestParameter param = new RequestParameter()
                {
                    Skip = skip
                };

                string uri = UriHelper.CombineUri(
                   App.SettingsService.ApiConnectionString,
                   ApiUrlBase,
                   "list");


                var result = await _requestProvider.PostAsync<List<GiftItem>, RequestParameter>(uri, param);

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
