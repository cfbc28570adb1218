/*
 * Supplies featured products two ways: a home-screen list and a filterable list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IFeaturedProductService
    {
        Task<List<FeaturedProduct>> GetItemsLiveAsync_Home();

        /// <summary>
        /// The filter takes an optional online category, a preferred-only flag, skip and a top-10
        /// flag.
        /// </summary>
        Task<List<FeaturedProduct>> GetItemsLiveAsync_List(ProductOnlineCategory category = null, bool preferredProductsOnly = false, int skip = 0, bool isTop10 = false);
    }
}
