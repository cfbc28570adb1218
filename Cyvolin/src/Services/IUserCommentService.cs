/*
 * Declares saving a user comment, and listing the comments for a transaction type and id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IUserCommentService
	{
		Task<UserComment> InsertOrUpdateItemLiveAsync(UserComment item);

		Task<List<UserComment>> GetItemsLiveAsync(int systemTransactionTypeID, int transactionID);
	}
}
