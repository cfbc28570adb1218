/*
 * Lists four Apple sign-in credential states, with explicit values 0 to 3.
 */
namespace Cyvolin.Models
{
	public enum AppleSignInCredentialState
	{
		Authorized = 0,
		Revoked = 1,
		NotFound = 2,
		Unknown = 3,
	}
}
