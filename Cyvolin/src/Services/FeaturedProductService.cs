/*
 * Serves featured products from the api/FeaturedProduct route, either the home-screen selection or
 * a filtered, paged list. The constructor always fills the inherited MockItems list with three
 * sample products, without testing UseMockData. The home call hands the text "Home" to the base
 * class's parameterised fetch, while the list call posts a RequestParameter body through the
 * inherited request provider. Both read the connection string on each call, and both log any
 * failure and then rethrow it.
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
    public class FeaturedProductService : BaseDataService<FeaturedProduct>, IFeaturedProductService
    {
        public FeaturedProductService(IRequestProvider requestProvider) : base(requestProvider, "api/FeaturedProduct")
        {
            // Three items that share one description, the same start and end values and one image
            // address, so only ProductName tells them apart.
            MockItems = new List<FeaturedProduct>()
            {
                new FeaturedProduct {ProductName = "Product 1", Description = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum.", StartDate = new DateTimeOffset(2021, 7, 1, 0, 0, 0, TimeSpan.FromHours(4)), EndDate = new DateTimeOffset(2021, 7, 31, 0, 0, 0, TimeSpan.FromHours(4)), ImageURL="https://mokabastorage.blob.core.windows.net/pictures/generic-profile-picture.png"},
                new FeaturedProduct {ProductName = "Product 2", Description = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum.", StartDate = new DateTimeOffset(2021, 7, 1, 0, 0, 0, TimeSpan.FromHours(4)), EndDate = new DateTimeOffset(2021, 7, 31, 0, 0, 0, TimeSpan.FromHours(4)), ImageURL="https://mokabastorage.blob.core.windows.net/pictures/generic-profile-picture.png"},
                new FeaturedProduct {ProductName = "Product 3", Description = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum.", StartDate = new DateTimeOffset(2021, 7, 1, 0, 0, 0, TimeSpan.FromHours(4)), EndDate = new DateTimeOffset(2021, 7, 31, 0, 0, 0, TimeSpan.FromHours(4)), ImageURL="https://mokabastorage.blob.core.windows.net/pictures/generic-profile-picture.png"}
            };
        }

        /// <summary>
        /// The address stops at the route, and "Home" is the only extra parameter handed to the
        /// base helper.
        /// </summary>
        public async Task<List<FeaturedProduct>> GetItemsLiveAsync_Home()
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);

                var result = await GetItemsLiveAsync_WithParams(uri, "Home");

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Requests a page of featured products filtered by online category and the preferred-only
        /// flag, optionally limited to the top-ten set. All four parameters have defaults, so a
        /// call with no arguments asks for the first page with no filters.
        /// </summary>
        public async Task<List<FeaturedProduct>> GetItemsLiveAsync_List(ProductOnlineCategory category = null, bool preferredProductsOnly = false, int skip = 0, bool isTop10 = false)
        {
            try
            {
                // The null-conditional read leaves CategoryID null when no category is given,
                // rather than throwing. Its value comes from ProductOnlineCategoryID, so the same
                // RequestParameter.CategoryID field carries a different kind of ID here than in
                // BeautyTipService.GetRange. Every field is set on each call, including the false
                // and 0 defaults.
                RequestParameter param = new RequestParameter()
                {
                    CategoryID = category?.ProductOnlineCategoryID,
                    PreferredOnly = preferredProductsOnly,
                    Skip = skip,
                    IsTop10 = isTop10
                };

                string uri = UriHelper.CombineUri(
                   App.SettingsService.ApiConnectionString,
                   ApiUrlBase,
                   "List");


                // The reply is returned as deserialized, without being checked against the mock
                // list.
                var result = await _requestProvider.PostAsync<List<FeaturedProduct>, RequestParameter>(uri, param);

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
