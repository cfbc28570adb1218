/*
 * Declares lookup of a single product by name or by id.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IProductService
	{
		Task<Product> GetItemLiveAsync_ByName(string productName);
		Task<Product> GetItemLiveAsync_ByID(int productID);
    }
}
