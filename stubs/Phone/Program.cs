// Stands in for the phone's launcher and the Android head's app-specific part: joins the app's own
// platform services, points the app at its API (--api URL), starts it and reads the person's
// commands at the terminal.
//   Phone [--data DIR] [--api URL]
//   commands: tap N | type N text | toggle N | pick N item | draw N x,y x,y ... | back | menu | scan TEXT | push N | quit
//   (a typed text ending in \n also presses the keyboard's return key)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Cyvolin.Models;
using Cyvolin.Services;
using JalteTo.Mobile.Core.Database;
using JalteTo.Mobile.Core.Services;
using Xamarin.Forms;

namespace Phone
{
    public static class Program
    {
        // ======== joining the app: what the Android head registers for this app ========
        // Dialogs, browser, camera and social sign-in are the phone's own (Devices.cs).

        /// <summary>The app the phone starts.</summary>
        public static Func<Application> CreateApp = () => new Cyvolin.App();

        /// <summary>The app's setting holding its API's address (ISettingsService.ApiConnectionString).</summary>
        public const string ApiSetting = "id_apiconnectionString";

        /// <summary>Registers the app's platform services; runs once, before the first app is made.</summary>
        public static void Join()
        {
            DependencyService.RegisterSingleton<IDatabasePathService>(new DatabasePath());
            DependencyService.RegisterSingleton<ILocalizeCulture>(new LocalizeCulture());
            DependencyService.RegisterSingleton<IAppleSignInService>(new AppleSignIn());
            ServiceContainer.Register<IDeviceInstallationService>(new PushChannel());
            Xamarin.Essentials.AppInfo.VersionString = typeof(Cyvolin.App).Assembly.GetName().Version.ToString();
            Host.PushHook = id => Cyvolin.ViewModels.ViewModelLocator.Resolve<Cyvolin.Services.IPushNotificationActionService>()
                .TriggerAction(new Cyvolin.Models.FSMNotification_Mobile { FSMNotificationID = id });
            Host.ScanHook = text => { if (!ZXing.Net.Mobile.Forms.ZXingScannerView.Scan(text)) Host.Tell("scan: no camera is open"); };
        }

        /// <summary>The local database lives in the data folder.</summary>
        class DatabasePath : IDatabasePathService
        {
            public string GetDatabasePath() => Host.DataDir;
        }

        /// <summary>The phone's language: this machine's, until the app sets one.</summary>
        class LocalizeCulture : ILocalizeCulture
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;

            public CultureInfo GetCurrentCultureInfo() => culture;

            public void SetLocale(CultureInfo ci)
            {
                culture = ci;
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ci;
            }
        }

        /// <summary>Apple sign-in: an Android phone has none.</summary>
        class AppleSignIn : IAppleSignInService
        {
            public bool IsAvailable => false;

            public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId) =>
                Task.FromResult(AppleSignInCredentialState.NotFound);

            public Task<AppleAccount> SignInAsync() =>
                throw new PlatformNotSupportedException("Apple sign-in is not available on Android");
        }

        /// <summary>
        /// The phone's push channel (FCM on Android): its device id is made once and kept in the data
        /// folder; its token is this phone's channel address.
        /// </summary>
        class PushChannel : IDeviceInstallationService
        {
            string token;
            public string Token { get => token ?? "phone:" + GetDeviceId(); set => token = value; }

            public bool NotificationsSupported => true;

            public string GetDeviceId()
            {
                var file = Path.Combine(Host.DataDir, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }

            public DeviceInstallation GetDeviceInstallation(params string[] tags) =>
                new DeviceInstallation
                {
                    InstallationId = GetDeviceId(),
                    Platform = "fcm",
                    PushChannel = Token,
                    Tags = new List<string>(tags),
                };
        }
        // ======== end of joining ========

        public static int Main(string[] args) => Run(args, CreateApp);

        /// <summary>The console phone: starts the app from create and reads commands until quit.</summary>
        public static int Run(string[] args, Func<Application> create)
        {
            string data = "phone-data", api = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--api") api = args[i + 1];
                else { Console.Error.WriteLine("usage: Phone [--data DIR] [--api URL]"); return 2; }
            if (api != null) Host.SetProperty(data, ApiSetting, api);

            Host.Show = Console.WriteLine;
            Host.Ask = question => { Console.Write("? "); return Console.ReadLine() ?? ""; };
            var screen = Host.Start(create, data);
            Console.Write(screen.Render());
            while (true)
            {
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) break;
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                int n = words.Length > 1 && int.TryParse(words[1], out var k) ? k : 0;
                string rest = words.Length > 2 ? words[2] : "";
                try
                {
                    switch (words[0])
                    {
                        case "tap": screen.Tap(n); break;
                        case "type": screen.Type(n, rest.EndsWith("\\n") ? rest[..^2] : rest, rest.EndsWith("\\n")); break;
                        case "toggle": screen.Toggle(n); break;
                        case "pick": screen.Pick(n, rest); break;
                        case "draw": screen.Draw(n, rest); break;
                        case "back": screen.Back(); break;
                        case "menu": Console.Write(screen.Menu()); continue;
                        case "scan": screen.Scan(line.Trim().Substring(4).Trim()); break;
                        case "push": screen.Push(n); break;
                        case "quit": Host.Stop(); return 0;
                        default: Console.WriteLine("commands: tap N | type N text | toggle N | pick N item | draw N x,y x,y ... | back | menu | scan TEXT | push N | quit"); continue;
                    }
                }
                catch (Exception ex) when (ex is ArgumentException || ex is TimeoutException || ex is FormatException)
                {
                    Console.WriteLine(ex.Message);
                }
                Console.Write(screen.Render());
            }
            Host.Stop();
            return 0;
        }
    }
}
