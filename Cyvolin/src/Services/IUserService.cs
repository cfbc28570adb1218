/*
 * Declares user lookup by id, email, or Facebook, Google or Apple id, plus profile update,
 * password change and password retrieval.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IUserService
	{
		Task<User> GetUserAsync(int userID);
		/// <summary>
		/// Each lookup by email or social id requires an explicit displayErrorMessage argument; it
		/// has no default.
		/// </summary>
		Task<User> GetUser_ByMail_Async(string email, bool displayErrorMessage);
		Task<User> GetUser_ByFacebookId_Async(string facebookId, bool displayErrorMessage);
		Task<User> GetUser_ByGoogleId_Async(string googleId, bool displayErrorMessage);
		Task<User> GetUser_ByAppleId_Async(string appleId, bool displayErrorMessage);

		Task<User> UpdateUserAsync(User user);
		Task<ChangePasswordParameter> ChangePasswordAsync(ChangePasswordParameter param);

		Task<string> GetMyPassword();
	}
}
