/*
 * Talks to the api/userpoint endpoint for the point balance, QR-code scans and point movement
 * history. Each method builds its address from the API connection string, ApiUrlBase and an action
 * segment. It then calls the inherited _requestProvider directly rather than the base list
 * helpers. Any exception is logged and rethrown.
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
    public class UserPointService : BaseDataService<UserPointBalance>, IUserPointService
    {
        public UserPointService(IRequestProvider requestProvider) : base(requestProvider, "api/userpoint", false, false)
        {
        }

        public async Task<UserPointBalance> GetBalance()
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "balance");
                // A GET to the balance segment; the reply is read straight into UserPointBalance.
                return await _requestProvider.GetAsync<UserPointBalance>(uri, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<UserPointScanResult> Scan_QR(string scanText)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "scanqr");
                // The scanned text travels in RequestParameter.SearchText, the same field the user
                // lookups in UserService use for their search key.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = scanText
                };
                UserPointScanResult result = await _requestProvider.PostAsync<UserPointScanResult>(uri, param, "", true);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<List<UserPointMovement>> GetMovement(DateTime? dateFrom, DateTime? dateTo, int skip)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "getmovement");
                // Both dates may be null and are passed as they are; skip goes into
                // RequestParameter.Skip unchanged.
                RequestParameter param = new RequestParameter()
                {
                    DateFrom = dateFrom,
                    DateTo = dateTo,
                    Skip = skip
                };
                List<UserPointMovement> list = await _requestProvider.PostAsync<List<UserPointMovement>>(uri, param, "", true);
                return list;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
