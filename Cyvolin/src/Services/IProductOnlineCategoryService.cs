/*
 * Declares one async call returning the list of online product categories.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IProductOnlineCategoryService
	{
        Task<List<ProductOnlineCategory>> GetItemsLiveAsync();
    }
}
