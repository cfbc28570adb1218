/*
 * Fetches promotions from the server and, in mock mode, seeds a fixed sample list. The constructor
 * hands the "api/Promo" route and the request provider to BaseDataService. It fills MockItems only
 * when the base class's UseMockData flag is true. GetItemsLiveAsync_List turns its optional
 * filters into a RequestParameter, posts it to the List action under ApiUrlBase through the shared
 * request provider, and returns the deserialized list. A failure is logged through
 * ExceptionHandler and then rethrown, so callers must still handle it themselves.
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
    /// Builds on BaseDataService for Promo items and adds one filtered list query; the route,
    /// request provider, mock flag and mock list all come from the base class.
    /// </summary>
    public class PromoService : BaseDataService<Models.Promo>, IPromoService
    {
        /// <summary>
        /// The mock list is built here, once per service instance.
        /// </summary>
        public PromoService(IRequestProvider requestProvider) : base(requestProvider, "api/Promo")
        {
            // When UseMockData is false nothing happens, and MockItems keeps whatever the base
            // class gave it.
            if (UseMockData)
            {
                // Eighteen sample entries that share one image URL and differ only in name. Two of
                // them carry a name far longer than the rest.
                MockItems = new List<Promo>()
                {
                    new Promo()
                    {
                        // Only the image URL and product name are set; every other Promo property
                        // keeps its default value.
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 1",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 2",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 3",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 4",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product with long long long long long text in the name",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 5",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 6",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 7",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 8",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 9",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 10",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 11",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 12",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product with long long long long long text in the name",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 12",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 13",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 14",
                    },
                    new Promo()
                    {
                        Product_MediaURL = "https://media.example/pictures/generic-profile-picture.png",
                        Product_Name = "Product 15",
                    },
                };
            }            
        }

        /// <summary>
        /// Every parameter is optional. With no arguments it posts no outlet or category ID,
        /// PreferredOnly false, Skip 0 and IsTop10 false. For example, an OutletPromo with
        /// OutletPromoID 7 and skip 20 posts OutletPromoID 7, CategoryID null, PreferredOnly false,
        /// Skip 20 and IsTop10 false.
        /// </summary>
        public async Task<List<Promo>> GetItemsLiveAsync_List(OutletPromo outletPromo = null, ProductOnlineCategory productOnlineCategory = null, bool preferredProductsOnly = false, int skip = 0, bool isTop10 = false)
        {
            try
            {
                // The null-conditional reads turn a missing outlet or category into a null ID
                // instead of a NullReferenceException. Because of this, both filters can be
                // omitted independently.
                var parameter = new RequestParameter()
                {
                    OutletPromoID = outletPromo?.OutletPromoID,
                    CategoryID = productOnlineCategory?.ProductOnlineCategoryID,
                    PreferredOnly = preferredProductsOnly,
                    Skip = skip,
                    IsTop10 = isTop10,
                };

                // The endpoint is the configured API connection string, this service's base route
                // and the List action, joined by UriHelper. The connection string is read from
                // App.SettingsService on each call rather than stored in the service.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "List");
                // The filter object goes in the request body, and the deserialized list is
                // returned unchanged, without client-side filtering or sorting.
                var result = await _requestProvider.PostAsync<List<Promo>, RequestParameter>(uri, parameter, "", true);
                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged before the rethrow, so it is recorded even if the caller
                // later swallows it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
