/*
 * Fetches product profile mappings from the ByUser action of api/UserProductProfileMapping,
 * optionally filtered by profile type, through BaseDataService.GetItemsLiveAsync_WithParams.
 */
using Acr.UserDialogs;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Cyvolin.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class UserProductProfileMappingService : BaseDataService<UserProductProfileMapping>, IUserProductProfileMappingService
    {
        public UserProductProfileMappingService(IRequestProvider requestProvider) : base(requestProvider, "api/UserProductProfileMapping", false, false)
        {
        }

        public async Task<List<UserProductProfileMapping>> GetItemsLiveAsync(Enumerations.SystemProductProfileType? type)
        {
            try
            {
                // A null type is sent as 0. Otherwise the enum's underlying integer is sent as
                // text, so a member whose value is 2 becomes the parameter "2".
                int iType = 0;
                if (type.HasValue) iType = (int)type;

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "ByUser");
                List<UserProductProfileMapping> list = await base.GetItemsLiveAsync_WithParams(uri, true, new string[] { iType.ToString() });
                return list;
            }
            catch (Exception ex)
            {
                // Logged, then rethrown to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
