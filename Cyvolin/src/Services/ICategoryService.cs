/*
 * Declares one async call returning a category list for an optional type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface ICategoryService
	{
		Task<List<Category>> GetItemsLiveAsync(int? type);
	}
}
