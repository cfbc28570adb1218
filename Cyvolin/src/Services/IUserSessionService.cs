/*
 * Declares login for a given login type and logout, each returning a UserSession.
 */
using System.Threading.Tasks;
using static Cyvolin.Enumerations;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IUserSessionService
	{
		Task<UserSession> LoginAsync(SystemLoginType type);

		Task<UserSession> LogoutAsync();
	}
}
