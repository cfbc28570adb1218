/*
 * Declares retrieval of all outlet promos, and of the outlet promos for one product id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IOutletPromoService
	{
        Task<List<OutletPromo>> GetItemsLiveAsync();

        Task<List<OutletPromo>> GetOutletPromoByProductAsync(int productID);
    }
}
