/*
 * Serves OutletPromo rows through the shared data service at "api/OutletPromo" and adds a lookup
 * by product.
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
    public class OutletPromoService : BaseDataService<OutletPromo>, IOutletPromoService
    {
        public OutletPromoService(IRequestProvider requestProvider) : base(requestProvider, "api/OutletPromo")
        {

        }

        public async Task<List<OutletPromo>> GetOutletPromoByProductAsync(int productID)
        {
            try
            {
                // The product ID becomes the last path segment, after ApiUrlBase and "ByProduct".
                return await GetItemsLiveAsync_WithParams(UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "ByProduct", $"{productID}"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
