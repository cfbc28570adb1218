/*
 * Declares an Apple sign-in availability check, a credential-state lookup by user id, and sign-in.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IAppleSignInService
	{
		bool IsAvailable { get; }
		Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);
		Task<AppleAccount> SignInAsync();
	}
}
