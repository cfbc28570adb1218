using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	/// <summary>
	/// Contract for sending a reaction to content.
	/// </summary>
	public interface IUserReactionService
	{
		/// <summary>
		/// Returns the reaction as the server stored it.
		/// </summary>
		Task<UserReaction> InsertOrUpdateItemLiveAsync(UserReaction item);
	}
}
