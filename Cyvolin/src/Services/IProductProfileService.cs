/*
 * Declares one async call returning the list of product profiles.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IProductProfileService
	{
		Task<List<ProductProfile>> GetItemsLiveAsync();
	}
}
