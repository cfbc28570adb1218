/*
 * Declares retrieval of a list of events, selected by skip and top-10 flag, and of single events
 * by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IEventService
	{
		Task<List<Event>> GetItemsLiveAsync(int skip, bool isTop10);
		Task<Event> GetItemLiveAsync(int id);
    }
}
