using System.Linq;
using System.Threading.Tasks;
using Cyvolin.Models;
using Cyvolin.Services;
using Xunit;

namespace Cyvolin.Tests.Services
{
    [Collection("AppServices")]
    public class OTPServiceTests : ApiServerTest
    {
        [Fact]
        public async Task TheTypedCodeIsCheckedAgainstTheLastGeneratedOne()
        {
            App.SettingsService = Settings;
            var otp = new OTPService(new RequestProvider(new IdentityService(Settings)));

            Assert.False((await otp.Validate_OTP(1234)).IsSuccessful); // nothing generated yet
            Assert.True((await otp.Generate_OTP(new OTPModel { Email = "tess@example.com" })).IsSuccessful);
            int code = Store.Otps.Values.Single().Code;

            Assert.False((await otp.Validate_OTP(code == 9999 ? 1000 : code + 1)).IsSuccessful);
            Assert.True((await otp.Validate_OTP(code)).IsSuccessful);
        }
    }
}
