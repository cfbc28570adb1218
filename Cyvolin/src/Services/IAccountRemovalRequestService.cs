/*
 * Declares one async call that inserts or updates an account removal request.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IAccountRemovalRequestService
	{
		Task<AccountRemovalRequest> InsertOrUpdateItemLiveAsync(AccountRemovalRequest item);
	}
}
