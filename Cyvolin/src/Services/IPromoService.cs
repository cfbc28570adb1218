/*
 * Returns promos filtered by an optional outlet promo, online category, preferred-only flag, skip
 * and top-10 flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	/// <summary>
	/// Every parameter has a default.
	/// </summary>
	public interface IPromoService
	{
		Task<List<Promo>> GetItemsLiveAsync_List(OutletPromo outletPromo = null, ProductOnlineCategory productOnlineCategory = null, bool preferredProductsOnly = false, int skip = 0, bool isTop10 = false);
    }
}
