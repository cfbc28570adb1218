/*
 * Declares one async sign-up call that takes and returns UserSignUp.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface ISignUpService
	{
		Task<UserSignUp> SignUpAsync(UserSignUp param);
	}
}
