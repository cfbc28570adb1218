/*
 * Reads reasons from the server. GetRangeLiveAsync posts the requested SystemReasonType, narrowed
 * to a byte, to the GetRange action and returns the list, logging and then rethrowing any failure.
 * The parameterised fetch override defers entirely to the base class.
 */
using System;
using System.Collections.Generic;
using Cyvolin.Models;
using JalteTo.Mobile.Core;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;

namespace Cyvolin.Services
{
    /// <summary>
    /// Data service for reasons on the "api/Reason" route.
    /// </summary>
    public class ReasonService : BaseDataService<Models.Reason>, IReasonService
    {
        public ReasonService(IRequestProvider requestProvider) : base(requestProvider, "api/Reason")
        {
        }

        public async Task<List<Reason>> GetRangeLiveAsync(Enumerations.SystemReasonType type)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "GetRange");
                // The enum is sent as its numeric value cast to byte; for example, a type whose
                // value is 2 is posted as Type = 2.
                var result = await _requestProvider.PostAsync<List<Reason>, RequestParameter>(uri, new RequestParameter { Type = (byte)type }, "", true);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Adds no behaviour of its own: the same arguments go straight to the base implementation.
        /// </summary>
        public override Task<List<Reason>> GetItemsLiveAsync_WithParams(string uri, bool isTokenRequired, params string[] parameters)
        {
            return base.GetItemsLiveAsync_WithParams(uri, isTokenRequired, parameters);
        }
    }
}
