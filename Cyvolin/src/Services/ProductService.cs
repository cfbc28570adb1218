/*
 * Binds Product to the shared data service under "api/Product" and adds two single-item lookups.
 * The lookup by ID reuses the base class's live fetch, and the lookup by name is posted to the
 * server.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class ProductService : BaseDataService<Product>, IProductService
    {
        public ProductService(IRequestProvider requestProvider) : base(requestProvider, "api/Product")
        {

        }

        public async Task<Product> GetItemLiveAsync_ByID(int productID)
        {
            try
            {
                return await GetItemLiveAsync(productID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Posts the name as SearchText to "GetByName".
        /// </summary>
        public async Task<Product> GetItemLiveAsync_ByName(string productName)
        {
            try
            {
                // The name travels in the request body, so spaces or slashes in it do not alter
                // the route.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = productName
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "GetByName");

                // The two-type overload serializes the RequestParameter and reads back one
                // Product. With RequestProvider, an empty reply body gives null.
                return await _requestProvider.PostAsync<Product, RequestParameter>(uri, param);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
