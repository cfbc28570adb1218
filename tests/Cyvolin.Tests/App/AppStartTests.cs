using System.IO;
using System.Linq;
using System.Reflection;
using Cyvolin.Models;
using Cyvolin.Services;
using Cyvolin.Tests.Services;
using Cyvolin.Themes;
using Cyvolin.Views;
using Phone;
using SQLite;
using Xamarin.Forms;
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
        [InlineData(8, false, false)] // signed out
        [InlineData(8, true, true)]   // signed in
        [InlineData(5, true, false)]  // signed in, database from before schema 6: logged out on start
        public void FirstPageFollowsSignInAndStoredSchema(int storedSchema, bool signedIn, bool shell)
        {
            NewApp(); // the first start creates the database at the current schema
            using (var con = new SQLiteConnection(Path.Combine(DataDir, "MainDatabase.db")))
                con.Execute("UPDATE DatabaseParameter SET CurrentSchemaVersion = ?", storedSchema);
            Host.SetProperty(DataDir, "id_isloggedin", signedIn);
            Host.SetProperty(DataDir, "id_userid", signedIn ? 42 : 0);

            var app = NewApp();

            if (shell)
                Assert.IsType<AppShellView>(app.MainPage);
            else
                Assert.IsType<LoginView>(Assert.IsType<NavigationPage>(app.MainPage).RootPage);
            Assert.Equal(shell ? 42 : 0, app.UserID);
        }

        [Fact]
        public void ThemeSwitchSwapsTheLastDictionary()
        {
            var app = NewApp();
            Assert.IsType<DarkTheme>(app.Resources.MergedDictionaries.Last());
            Assert.Equal(Color.FromHex("#FFFFFF"), app.Resources["LabelColor"]);

            Cyvolin.App.SettingsService.IsDarkTheme = false;
            Cyvolin.App.SettingsService.LoadTheme();

            Assert.IsType<LightTheme>(Assert.Single(app.Resources.MergedDictionaries));
            Assert.Equal(Color.FromHex("#1D1F23"), app.Resources["LabelColor"]);
        }

        [Theory]
        [InlineData("EventDataTemplate")]
        [InlineData("FeaturedProductDataTemplate")]
        [InlineData("NotificationDataTemplate")]
        public void ItemTemplatesBuildFromAppResources(string key)
        {
            var app = NewApp();
            Assert.IsAssignableFrom<View>(((DataTemplate)app.Resources[key]).CreateContent());
        }

        [Theory]
        [InlineData(1)] // image
        [InlineData(3)] // URL
        [InlineData(4)] // Facebook
        [InlineData(5)] // YouTube
        [InlineData(6)] // Instagram
        public void EachMediaTypeGetsATile(int mediaType)
        {
            var app = NewApp();
            var selector = (DataTemplateSelector)app.Resources["MediaTemplateSelector"];
            var template = selector.SelectTemplate(new RecipeMedia { SystemMediaTypeID = mediaType }, null);
            Assert.IsAssignableFrom<Frame>(template.CreateContent());
        }
    
        [Theory]
        [InlineData(true, false, true, true)]
        [InlineData(true, true, true, false)]   // guest
        [InlineData(true, false, false, false)] // no notifications wanted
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
