/*
 * Declares OTP generation from a model and validation of an integer code.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IOTPService
	{
		Task<OTPResult> Generate_OTP(OTPModel otp);

		Task<OTPResult> Validate_OTP(int otp);
	}
}
