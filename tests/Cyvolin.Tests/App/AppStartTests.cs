using System.Reflection;
using Cyvolin.Services;
using Cyvolin.Tests.Services;
using Phone;
using Xunit;

namespace Cyvolin.Tests.AppStart
{
    /// <summary>Starts the real App on the phone's main thread (stubs/Phone): settings kept in its data folder across starts, the database too.</summary>
    [Collection("AppServices")]
    public class AppStartTests : PhoneTest
    {
        /// <summary>The phone's push channel: counts how often its token is asked for.</summary>
        public class PushChannel : DispatchProxy
        {
            public static int TokenReads;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == "get_Token")
                    TokenReads++;
                return null;
            }
        }

        readonly IDeviceInstallationService phoneChannel;

        public AppStartTests() => phoneChannel = ServiceContainer.Resolve<IDeviceInstallationService>();

        public override void Dispose()
        {
            ServiceContainer.Register(phoneChannel);
            base.Dispose();
        }

        static Cyvolin.App NewApp() => OnMain(() => new Cyvolin.App());

        [Theory]
        [InlineData(true, false, true, true)]
        [InlineData(false, false, true, false)] // signed out
        public void StartRefreshesPushRegistrationOfSignedInUserWhoAgreed(bool signedIn, bool guest, bool agreed, bool refreshed)
        {
            ServiceContainer.Register(DispatchProxy.Create<IDeviceInstallationService, PushChannel>());
            PushChannel.TokenReads = 0;
            NewApp(); // creates the database, so the next start keeps the sign-in
            Host.SetProperty(DataDir, "id_isloggedin", signedIn);
            Host.SetProperty(DataDir, "id_isguestuser", guest);
            Host.SetProperty(DataDir, "id_IsAgreeNotifications", agreed);

            var app = NewApp();
            OnMain(app.SendStart);

            Assert.Equal(refreshed ? 1 : 0, PushChannel.TokenReads);
        }
    }
}
