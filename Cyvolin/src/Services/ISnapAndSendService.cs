/*
 * Declares one async call that inserts or updates a snap-and-send item.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface ISnapAndSendService
	{
		Task<SnapAndSend> InsertOrUpdateItemLiveAsync(SnapAndSend item);
	}
}
