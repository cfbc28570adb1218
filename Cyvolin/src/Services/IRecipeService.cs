/*
 * Declares recipe retrieval by id, as a filtered list, or by product id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Cyvolin.Enumerations;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IRecipeService
	{
		Task<Recipe> GetItemLiveAsync(int id);

        /// <summary>
        /// Every parameter has a default, so GetRange() with no arguments is a valid call.
        /// </summary>
        Task<List<Recipe>> GetRange(Recipe_GetRange_Type? type = null, Category category = null, bool preferredProductsOnly = false, int skip = 0);

        Task<List<Recipe>> GetRangeByProduct(int productID);
    }
}
