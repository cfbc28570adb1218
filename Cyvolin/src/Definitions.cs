/*
 * App-wide constants shared across the app: a numeric application ID, a default API address and
 * web links, the notification broadcast tags and push channel IDs, relative page file names,
 * sign-in client IDs and the guest account's identifiers. All of them are compile-time constants.
 * Changing one means rebuilding every assembly that uses it, because the value is copied into each
 * caller when it is compiled.
 */
namespace Cyvolin
{
    public static class Definitions
    {
        /// <summary>
        /// The UserSession constructor writes this value into every new session, so each session
        /// built by the app carries it.
        /// </summary>
        public const int SystemApplicationID = 4;
        public const string UrlApiDefault = "https://api.brandapp.example/";
        public const string UrlBackOfficeWeb = "https://backoffice.brandapp.example";
        public const string GenericProfilePictureURL = "https://storage.brandapp.example/pictures/generic-profile-picture.png";
        public const string AppCenterAndroidKey = "YOUR_APPCENTER_ANDROID_KEY";
        public const string AppCenterIosKey = "YOUR_APPCENTER_IOS_KEY";
        /// <summary>
        /// There is one broadcast tag for each content kind. Each tag is a separate literal, so
        /// adding a content kind means adding a constant here.
        /// </summary>
        public const string NotificationBroadcastTag_Event = "cyvolin_event_broadcast";
        public const string NotificationBroadcastTag_FeaturedProduct = "cyvolin_featuredproduct_broadcast";
        public const string NotificationBroadcastTag_Promo = "cyvolin_promo_broadcast";
        public const string NotificationBroadcastTag_Recipe = "cyvolin_recipe_broadcast";
        public const string NotificationBroadcastTag_BeautyTips = "cyvolin_beautytips_broadcast";
        /// <summary>
        /// These three are bare file names, not full addresses. Any code that opens them has to
        /// resolve them against some base location.
        /// </summary>
        public const string UrlTermsAndConditions = "termsandconditions.html";
        public const string UrlPrivacyPolicy = "privacypolicy.html";
        public const string UrlFAQ = "faq.html";
        public const string UrlAppStore = "https://apps.apple.com/us/app/brandapp/id0000000000";
        public const string UrlGooglePlayStore = "https://play.google.com/store/apps/details?id=com.example.brandapp";
        public const string LoremIpsum = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum.";

        /// <summary>
        /// This nested class keeps push channel IDs apart from the broadcast tags above; callers
        /// reach them as Definitions.PushNotificationChannels.
        /// </summary>
        public static class PushNotificationChannels
        {
            public const string GeneralAlerts = "cyvolin-generalalerts";
        }
        public const string PasswordKey = "YOUR_PASSWORD_KEY";
        public const string iOSRedirectURL = "";
        public const string iOSClientID = "YOUR_GOOGLE_IOS_CLIENT_ID";
        public const string AndroidClientID = "YOUR_GOOGLE_ANDROID_CLIENT_ID";
        /// <summary>
        /// The guest account is identified twice: once by an integer user ID and once by a GUID
        /// string.
        /// </summary>
        public const int GuestUserID = 3;

        public const string GuestUserGUID = "E25B1EBA-1069-4348-941B-8DA3EDED9078";
        public const string GuestUserPassword = "YOUR_GUEST_USER_PASSWORD";

    }

}
