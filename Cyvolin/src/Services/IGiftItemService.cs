/*
 * Declares gift item retrieval as a list from a skip offset, or singly by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IGiftItemService
	{
		Task<List<GiftItem>> GetItemsLiveAsync_List(int skip = 0);
		Task<GiftItem> GetItemLiveAsync(int id);
	}
}
