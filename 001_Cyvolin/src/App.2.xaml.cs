using System;
using System.Net.Http;
using System.Threading;
using Acr.UserDialogs;
using JalteTo.Mobile.Core.ApiException;
using JalteTo.Mobile.Core.Auth;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.DependencyInjection;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Logging;
using JalteTo.Mobile.Core.Models;
using JalteTo.Mobile.Core.NewsLetter;
using JalteTo.Mobile.Core.Notification;
using JalteTo.Mobile.Core.Persistance;
using JalteTo.Mobile.Core.Services.Login;
using Common.Constants;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Database.Models;
using Cyvolin.Repositories;
using Cyvolin.Services;
using Cyvolin.Services.Database;
using Cyvolin.Services.Logging;
using Cyvolin.Services.Notification;
using Cyvolin.View.StarterView;
using PellaRel.Mobile.Model.Enums;
using Rest;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AccessToken = JalteTo.Mobile.Core.Auth.AccessToken;
using AppSettings = JalteTo.Mobile.Core.Models.AppSettings;
using Application = JalteTo.Mobile.Core.AppConfig.Application;
using Switch = Xamarin.Forms.Switch;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        //We are setting this in app to one point, so that when we would like to change the workflow, we are not able to do so by passing these values.
        public App()
        {
            Setup.AppAssembly = GetType().Assembly;
            GUIHelper.Config.AppAssembly = GetType().Assembly;
            Setup.InitializeDownloadSetup();
            //For the application name while displaying images etc.
            GUIHelper.Config.Name = "Cyvolin";
            //we would like to customize this
            JalteTo.Mobile.Core.SysHelper.Config.UseConsoleLog = true;
            //For define the base url
#if DEBUG
            Setup.ServiceProtocol = "https";
            Setup.ServiceHost = "dev.cyvolin.example";
            Setup.CmsHost = "https://dev.cyvolin.example";
            string unsecureBaseUrl = null;
#else
            Setup.ServiceProtocol = "https";
            Setup.ServiceHost = "app.cyvolin.example";
            Setup.CmsHost = "https://app.cyvolin.example";
            string unsecureBaseUrl = null;
#endif

            _BaseUrl = $"{Setup.ServiceProtocol}://{Setup.ServiceHost}";

            //For Application Configuration
            Application.Name = "Cyvolin";
            Application.GUID = "YOUR_APPLICATION_GUID";
            Application.GAIdentifier = "YOUR_GA_IDENTIFIER";

            Application.AppGetVersionNo = "api/CustomersApp/Version";

#if STAGE
            Application.PackageName = "example.cyvolin.app.stage";
            Application.ShareID = "example.cyvolin.app.stage";
            Application.BundleIdentifier = "example.cyvolin.app.stage";
            
            _BaseUrl = $"{Setup.ServiceProtocol}://{Setup.ServiceHost}";
#endif
            var webClientHandler = new HttpClientHandler();
            webClientHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;

            //For Setting Static Values.
            Loader.SetStaticValues();
            Loader.CRURL = $"{GetBaseUrlService()}";
            Loader.UnsecureBaseUrl = unsecureBaseUrl;
            Loader.baseCoreURL = $"{GetBaseUrlService()}";
            Loader.BaseWordPressUrl = Setup.BaseWordPressUrl;
            Loader.WebClient = new HttpClient(webClientHandler);
            Loader.useLocalValidation = false;
            Loader.WebClient = DBLogSendingWebClient.getWebClient();
            Loader.ClientId = "YOUR_CLIENT_ID"; //Set it to the correct ClientId
            Loader.ec = new EncryptionHelpers(Method.AES);
            Loader.WrongSecurityCodeErrorMessage = $@"{string.Format(JalteTo.Mobile.Core.Localization.UIText.SignUpVerificationCodeWrong, "")}";
            Loader.DefaultAnimation = false; //Show Animation
            Loader.UseAnimatedLogoLoadingPage = false; //Show Loading Screen
            Loader.StatusBar = StatusBarFunctions.DefaultBlack;
            Loader.IdentityServerHost = unsecureBaseUrl;

            ThreadPool.SetMaxThreads(100, 100);
            ThreadPool.SetMinThreads(50, 50);


            //This will is for using Hash Device. We want a customized Hash device
            DeviceHashHelper.DeviceHashClass = new CustomizedDeviceHashService();

            InitializeComponent();

            DIHelper.GetInstance().GetKernel().Bind<IFileHelper>().To<FileHelper>();
            DIHelper.GetInstance().GetKernel().Bind<ILogger>().To<Logger>();
            DIHelper.GetInstance().GetKernel().Bind<IPushNotificationService>().To<PushNotificationService>();
            DIHelper.GetInstance().GetKernel().Bind<IDatabaseService>().To<DatabaseService>();

            SetupHelper.CustomizedApiExceptionHelper.ApiExceptionTemplates = ApiExceptionTemplateHelper.GetAllApiExceptionTemplates();

            // Blocks UI
            Loader.DisplayWaitScreen = (loadingTitle, loadingDescription) => { UserDialogs.Instance.ShowLoading(message: $"{(loadingTitle != null ? $"{loadingTitle} - {loadingDescription}" : "")}..."); };

            //Hiding the  WaitDialog
            Loader.CloseWaitScreen = () => { UserDialogs.Instance.HideLoading(); };
            base.InitializedApp();
        }

        public override void BaseStartUpPage()
        {
            switch (Setup.AppStartUp)
            {
                // In New Workflow
                default:
                    SetCyvolinInboxPage();
                    break;
            }
            base.BaseStartUpPage();

            NewLetterHelper.ResetFrequencyCounter = "YES";

            // Track Open App
            Analytics.TrackEvent("Event:AppOpen");
            Crashes.NotifyUserConfirmation(UserConfirmation.Send);
            LoaderService.NextToShowDoYouWantToClose(MessageDoYouWantToCloseCategory.StartApp);

            // Track Received Push Notification
            PushNotification.Default.RegisterForPushNotificationData((OnPushData) =>
            {
                Analytics.TrackEvent("Event:PushReceived", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "ID", OnPushData.Id }
                });
            });
        }

        public void SetCyvolinInboxPage()
        {
            MainPage = new CyvolinMainPage();
        }
    }
}
