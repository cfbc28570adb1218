/*
 * Loads categories from the api/Category route, optionally filtered by an integer type that is
 * passed as text to the base class's parameterised fetch.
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
    public class CategoryService : BaseDataService<Category> , ICategoryService
    {
        public CategoryService(IRequestProvider requestProvider) : base(requestProvider, "api/Category")
        {

        }

        public async Task<List<Category>> GetItemsLiveAsync(int? type)
        {
            try
            {
                // A null type is sent as the literal text "null" rather than being omitted, while
                // type 3 is sent as "3".
                string sType = "null";
                if (type != null)
                    sType = type.ToString();

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);


                var result = await GetItemsLiveAsync_WithParams(uri, sType);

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
