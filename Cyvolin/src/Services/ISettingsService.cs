/*
 * Declares the app's settings and session state: login and guest flags, credentials, social ids,
 * profile fields, connection strings, auth tokens, location, theme and notification preferences.
 * Typed key accessors read a bool or string value with a caller-supplied default and write values
 * asynchronously. The user lifecycle runs through SetUser, SetGuestUser, Login and Logout.
 * Notification tags are added as Guids, cleared, and read back as a string array.
 */
using System;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface ISettingsService
	{
        bool IsLoggedIn { get; set; }
        bool IsGuestUser { get; set; }

        string Username { get; set; }

        string Password { get; set; }

		string FacebookId { get; set; }

		string GoogleId { get; set; }

		string AppleId { get; set; }

		string FirstName { get; set; }
        string LastName { get; set; }
        string FullName { get; set; }

        string Nickname { get; set; }

        string Email { get; set; }
		string Mobile { get; set; }

		string ImageURL { get; set; }

		string UserGUID { get; set; }

		int UserID { get; set; }

		string UserSessionGUID { get; set; }

		string ApiConnectionString { get; set; }
		string WebBackOfficeConnectionString { get; set; }

		string AccessToken { get; set; }

		string RefreshToken { get; set; }

		/// <summary>
		/// The expiry is nullable, so a missing expiry can be told apart from any real time.
		/// </summary>
		DateTime? TokenExpiryDateTime { get; set; }

		string AuthIdToken { get; set; }

		/// <summary>
		/// Latitude and longitude are nullable, so an unknown position can be represented.
		/// </summary>
		double? Latitude { get; set; }
		double? Longitude { get; set; }

        bool AllowGpsLocation { get; set; }

		bool IsWatcherListeningOnSleep { get; set; }

		bool IsDarkTheme { get; set;  }

		string AzureNotificationToken { get; set; }
		string AzureNotificationTags { get; set; }

		bool IsAgreeNotifications { get; set; }
		bool IsAgreeNotifications_BeautyTips { get; set; }
		bool IsAgreeNotifications_Recipes { get; set; }
		bool IsAgreeNotifications_Events { get; set; } 
		bool IsAgreeNotifications_FeaturedProducts { get; set; }
		bool IsAgreeNotifications_Promos { get; set; }

        /// <summary>
        /// Reads return defaultValue as supplied by the caller; writes return a Task that callers
        /// can await.
        /// </summary>
        bool GetValueOrDefault(string key, bool defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        Task AddOrUpdateValue(string key, bool value);
        Task AddOrUpdateValue(string key, string value);

        void SetUser(User user);
        void SetGuestUser();

        User GetUser();

		void Login(UserSession userSession);
		void Logout();


        void LoadTheme();


		/// <summary>
		/// Tags are passed as params, so zero or more Guids are accepted per call.
		/// </summary>
		void AddAzureNotificationTags(params Guid[] guidTags);
		void ClearAzureNotificationTags();

		string[] GetAzureNotificationTags();
	}
}
