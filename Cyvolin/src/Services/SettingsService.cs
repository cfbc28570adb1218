/*
 * Keeps the app's persisted settings (login state, user profile, tokens, location, theme and
 * notification choices) in the Xamarin.Forms Application.Current.Properties dictionary. Each
 * property reads through a typed GetValueOrDefault overload and writes through AddOrUpdateValue,
 * and both funnel into two generic helpers that handle all dictionary access and saving. Login,
 * SetUser, SetGuestUser and Logout write groups of these properties together. Login also rebuilds
 * the notification tag list, which is kept as a JSON array of GUIDs in one string entry. LoadTheme
 * swaps the last merged resource dictionary for a dark or light theme based on the stored flag.
 */
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyvolin.Models;
using Xamarin.Forms;
using Cyvolin.Themes;

namespace Cyvolin.Services
{
	public class SettingsService : ISettingsService
	{
		/// <summary>
		/// Each key names one entry in Application.Current.Properties. Changing a key's text leaves
		/// the value saved under the old text unreadable, so its property falls back to its
		/// default.
		/// </summary>
		const string IdIsLoggedIn = "id_isloggedin";
		const string IdIsGuestUser = "id_isguestuser";
		const string IdUsername = "id_username";
		const string IdPassword = "id_password";
		const string IdFacebookId = "id_facebookid";
		const string IdGoogleId = "id_googleid";
		const string IdAppleId = "id_appleid";
		const string IdFirstName = "id_firstname";
		const string IdLastName = "id_lastname";
		const string IdFullName = "id_fullname";
		const string IdNickname = "id_nickname";
		const string IdImageURL = "id_imageurl";
		const string IdEmail = "id_email";
		const string IdMobile = "id_mobile";
		const string IdUserID = "id_userid";
		const string IdApiConnectionString = "id_apiconnectionString";
		const string IdWebBackOfficeConnectionString = "id_webbackofficeconnectionstring";
		const string IdUserGUID = "id_userguid";
		const string IdUserSessionGUID = "id_usersessionguid";
		const string IdLicenceID = "id_licenceid";
		const string IdDepartmentID = "id_departmentid";
		const string IdCompanyName = "id_companyname";
		const string IdAccessToken = "id_accesstoken";
		const string IdRefreshToken = "id_refreshtoken";
		const string IdTokenExpiryDateTime = "id_tokenexpirydatetime";
		const string IdToken = "id_token";

		const string IdUseMocks = "use_mocks";
		const string IdUseFakeLocation = "use_fake_location";
		const string IdLatitude = "latitude";
		const string IdLongitude = "longitude";
		const string IdAllowGpsLocation = "allow_gps_location";

		const string IdIsWatcherListeningOnSleep = "id_iswatcherlisteningonsleep";
		const string IdIsDarkTheme = "id_isdarktheme";

		const string IdAzureNotificationToken = "id_AzureNotificationToken";
		const string IdAzureNotificationTags = "id_AzureNotificationTags";
		const string IdIsAgreeNotifications = "id_IsAgreeNotifications";
		const string IdIsAgreeNotifications_BeautyTips = "id_IsAgreeNotifications_BeautyTips";
		const string IdIsAgreeNotifications_Recipes = "id_IsAgreeNotifications_Recipes";
		const string IdIsAgreeNotifications_Events = "id_IsAgreeNotifications_Events";
		const string IdIsAgreeNotifications_FeaturedProducts = "id_IsAgreeNotifications_FeaturedProducts";
		const string IdIsAgreeNotifications_Promos = "id_IsAgreeNotifications_Promos";

		/// <summary>
		/// Fallbacks passed to GetValueOrDefault by AccessToken, AuthIdToken and AllowGpsLocation
		/// when no value is stored.
		/// </summary>
		readonly string AccessTokenDefault = string.Empty;
		readonly string IdTokenDefault = string.Empty;
		readonly bool AllowGpsLocationDefault = false;

		#region SETTINGS PROPERTIES
		public bool IsLoggedIn
		{
			// The default is returned when nothing is stored or the stored value is null, so a
			// fresh install reports logged out.
			get => GetValueOrDefault(IdIsLoggedIn, false);
			set => AddOrUpdateValue(IdIsLoggedIn, value);
		}

		public bool IsGuestUser
		{
			get => GetValueOrDefault(IdIsGuestUser, false);
			set => AddOrUpdateValue(IdIsGuestUser, value);
		}

		public string Username
		{
			get => GetValueOrDefault(IdUsername, string.Empty);
			set => AddOrUpdateValue(IdUsername, value);
		}

		public string Password
		{
			get => GetValueOrDefault(IdPassword, string.Empty);
			set => AddOrUpdateValue(IdPassword, value);
		}

		public string FacebookId
		{
			get => GetValueOrDefault(IdFacebookId, string.Empty);
			set => AddOrUpdateValue(IdFacebookId, value);
		}

		public string GoogleId
		{
			get => GetValueOrDefault(IdGoogleId, string.Empty);
			set => AddOrUpdateValue(IdGoogleId, value);
		}
		public string AppleId
		{
			get => GetValueOrDefault(IdAppleId, string.Empty);
			set => AddOrUpdateValue(IdAppleId, value);
		}

		public string FirstName
		{
			get => GetValueOrDefault(IdFirstName, string.Empty);
			set => AddOrUpdateValue(IdFirstName, value);
		}

		public string LastName
		{
			get => GetValueOrDefault(IdLastName, string.Empty);
			set => AddOrUpdateValue(IdLastName, value);
		}

		public string FullName
		{
			get => GetValueOrDefault(IdFullName, string.Empty);
			set => AddOrUpdateValue(IdFullName, value);
		}

		public string Nickname
		{
			get => GetValueOrDefault(IdNickname, string.Empty);
			set => AddOrUpdateValue(IdNickname, value);
		}

		public string ImageURL
		{
			get => GetValueOrDefault(IdImageURL, "");
			set => AddOrUpdateValue(IdImageURL, value);
		}

		public string Email
		{
			get => GetValueOrDefault(IdEmail, string.Empty);
			set => AddOrUpdateValue(IdEmail, value);
		}

		public string Mobile
		{
			get => GetValueOrDefault(IdMobile, string.Empty);
			set => AddOrUpdateValue(IdMobile, value);
		}

		public int UserID
		{
			// Returns 0 when no user has been stored; SetUser(null) and Logout also write 0.
			get => GetValueOrDefault(IdUserID, 0);
			set => AddOrUpdateValue(IdUserID, value);
		}

		public string UserGUID
		{
			get => GetValueOrDefault(IdUserGUID, string.Empty);
			set => AddOrUpdateValue(IdUserGUID, value);
		}

		public string UserSessionGUID
		{
			get => GetValueOrDefault(IdUserSessionGUID, string.Empty);
			set => AddOrUpdateValue(IdUserSessionGUID, value);
		}
		public int LicenceID
		{
			get => GetValueOrDefault(IdLicenceID, 0);
			set => AddOrUpdateValue(IdLicenceID, value);
		}
		public int DepartmentID
		{
			get => GetValueOrDefault(IdDepartmentID, 0);
			set => AddOrUpdateValue(IdDepartmentID, value);
		}

		public string CompanyName
		{
			get => GetValueOrDefault(IdCompanyName, string.Empty);
			set => AddOrUpdateValue(IdCompanyName, value);
		}

		public string ApiConnectionString
		{
			// The built-in address is returned until a value is stored; the getter does not write
			// it to storage.
			get => GetValueOrDefault(IdApiConnectionString, "https://api.shopapp.example/");
			set => AddOrUpdateValue(IdApiConnectionString, value);
		}

		public string WebBackOfficeConnectionString
		{
			get => GetValueOrDefault(IdWebBackOfficeConnectionString, "https://backoffice.shopapp.example");
			set => AddOrUpdateValue(IdWebBackOfficeConnectionString, value);
		}

		public string AccessToken
		{
			get => GetValueOrDefault(IdAccessToken, AccessTokenDefault);
			set => AddOrUpdateValue(IdAccessToken, value);
		}

		public string RefreshToken
		{
			get => GetValueOrDefault(IdRefreshToken, string.Empty);
			set => AddOrUpdateValue(IdRefreshToken, value);
		}

		public DateTime? TokenExpiryDateTime
		{
			// null means no expiry has been stored; a stored boxed DateTime unboxes back to
			// DateTime?.
			get => GetValueOrDefault(IdTokenExpiryDateTime, default(DateTime?));
			set => AddOrUpdateValue(IdTokenExpiryDateTime, value);
		}

		public string AuthIdToken
		{
			get => GetValueOrDefault(IdToken, IdTokenDefault);
			set => AddOrUpdateValue(IdToken, value);
		}

		public double? Latitude
		{
			// Stays null until a coordinate is stored, so callers can tell a missing value from
			// 0.0.
			get => GetValueOrDefault(IdLatitude, default(double?));
			set => AddOrUpdateValue(IdLatitude, value);
		}

		public double? Longitude
		{
			get => GetValueOrDefault(IdLongitude, default(double?));
			set => AddOrUpdateValue(IdLongitude, value);
		}

		public bool AllowGpsLocation
		{
			get => GetValueOrDefault(IdAllowGpsLocation, AllowGpsLocationDefault);
			set => AddOrUpdateValue(IdAllowGpsLocation, value);
		}

		public bool IsWatcherListeningOnSleep
		{
			get => GetValueOrDefault(IdIsWatcherListeningOnSleep, false);
			set => AddOrUpdateValue(IdIsWatcherListeningOnSleep, value);
		}

		public bool IsDarkTheme
		{
			// Defaults to true, so LoadTheme picks the dark theme until false is stored.
			get => GetValueOrDefault(IdIsDarkTheme, true);
			set => AddOrUpdateValue(IdIsDarkTheme, value);
		}

		public string AzureNotificationToken
		{
			get => GetValueOrDefault(IdAzureNotificationToken, "");
			set => AddOrUpdateValue(IdAzureNotificationToken, value);
		}
		public string AzureNotificationTags
		{
			// Holds a JSON array of GUIDs written by AddAzureNotificationTags, or an empty string
			// right after ClearAzureNotificationTags resets it.
			get => GetValueOrDefault(IdAzureNotificationTags, "");
			set => AddOrUpdateValue(IdAzureNotificationTags, value);
		}

		public bool IsAgreeNotifications
		{
			get => GetValueOrDefault(IdIsAgreeNotifications, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications, value);
		}
		public bool IsAgreeNotifications_BeautyTips
		{
			get => GetValueOrDefault(IdIsAgreeNotifications_BeautyTips, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications_BeautyTips, value);
		}
		public bool IsAgreeNotifications_Recipes
		{
			get => GetValueOrDefault(IdIsAgreeNotifications_Recipes, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications_Recipes, value);
		}
		public bool IsAgreeNotifications_Events
		{
			get => GetValueOrDefault(IdIsAgreeNotifications_Events, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications_Events, value);
		}
		public bool IsAgreeNotifications_FeaturedProducts
		{
			get => GetValueOrDefault(IdIsAgreeNotifications_FeaturedProducts, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications_FeaturedProducts, value);
		}
		public bool IsAgreeNotifications_Promos
		{
			get => GetValueOrDefault(IdIsAgreeNotifications_Promos, false);
			set => AddOrUpdateValue(IdIsAgreeNotifications_Promos, value);
		}

		#endregion

		#region SETTINGS METHODS
		/// <summary>
		/// The property setters call these without awaiting the returned Task;
		/// AddOrUpdateValueInternal describes what is already done when a setter returns.
		/// </summary>
		public Task AddOrUpdateValue(string key, double? value) => AddOrUpdateValueInternal(key, value);
		public Task AddOrUpdateValue(string key, int value) => AddOrUpdateValueInternal(key, value);
		public Task AddOrUpdateValue(string key, bool value) => AddOrUpdateValueInternal(key, value);
		public Task AddOrUpdateValue(string key, string value) => AddOrUpdateValueInternal(key, value);
		public Task AddOrUpdateValue(string key, DateTime? value) => AddOrUpdateValueInternal(key, value);
		public Task AddOrUpdateValue(string key, User value) => AddOrUpdateValueInternal(key, value);

		/// <summary>
		/// Reads unbox the stored object with a direct cast, so a key must be read with the same
		/// type it was written with. For example, an int stored and then read as double? throws
		/// InvalidCastException.
		/// </summary>
		public double? GetValueOrDefault(string key, double? defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
		public int GetValueOrDefault(string key, int defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
		public bool GetValueOrDefault(string key, bool defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
		public string GetValueOrDefault(string key, string defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
		public DateTime? GetValueOrDefault(string key, DateTime? defaultValue) => GetValueOrDefaultInternal(key, defaultValue);
		public User GetValueOrDefault(string key, User defaultValue) => GetValueOrDefaultInternal(key, defaultValue);

		/// <summary>
		/// Copies a user's profile and notification choices into storage and clears the guest flag.
		/// A null user writes 0, empty strings and false everywhere, which Logout relies on to
		/// blank the profile.
		/// </summary>
		public void SetUser(User user)
		{
			try
			{
				IsGuestUser = false;
				UserID = user?.UserID ?? 0;
				// The GUID is stored in its string form; ClearAzureNotificationTags parses it back
				// to add the user's tag.
				UserGUID = (user != null ? user.UserGUID.ToString() : string.Empty);
				FacebookId = (user?.FacebookId).EmptyIfNull();
				GoogleId = (user?.GoogleId).EmptyIfNull();
				AppleId = (user?.AppleId).EmptyIfNull();
				FirstName = (user?.FirstName).EmptyIfNull();
				LastName = (user?.LastName).EmptyIfNull();
				Nickname = (user?.Nickname).EmptyIfNull();
				FullName = (user?.FullName).EmptyIfNull();
				ImageURL = (user?.ImageURL).EmptyIfNull();
				Email = (user?.Email).EmptyIfNull();
				Mobile = (user?.Mobile).EmptyIfNull();
				IsAgreeNotifications = user?.IsAgreeNotifications ?? false;
				IsAgreeNotifications_BeautyTips = user?.IsAgreeNotifications_BeautyTips ?? false;
				IsAgreeNotifications_Events = user?.IsAgreeNotifications_Events ?? false;
				IsAgreeNotifications_FeaturedProducts = user?.IsAgreeNotifications_FeaturedProducts ?? false;
				IsAgreeNotifications_Promos = user?.IsAgreeNotifications_Promos ?? false;
				IsAgreeNotifications_Recipes = user?.IsAgreeNotifications_Recipes ?? false;
			}
			catch (Exception ex)
			{
				// Failures are logged and then rethrown to the caller.
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Switches to the guest identity from Definitions and turns off every notification choice.
		/// Name, email, mobile and the social ids keep whatever was stored before.
		/// </summary>
		public void SetGuestUser()
		{
			try
			{
				IsGuestUser = true;
				UserID = Definitions.GuestUserID;
				UserGUID = Definitions.GuestUserGUID;
				Password = "GUEST_PASSWORD_PLACEHOLDER"; //default encrypted guest user password
				// The next call gets a token for the guest's credentials.
				AccessToken = string.Empty;
				IsAgreeNotifications = false;
				IsAgreeNotifications_BeautyTips = false;
				IsAgreeNotifications_Events = false;
				IsAgreeNotifications_FeaturedProducts = false;
				IsAgreeNotifications_Promos = false;
				IsAgreeNotifications_Recipes = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Builds a User from stored fields only. FullName is recomputed rather than read, so
		/// stored names "A" and "B" give "A B", and two empty names give a single space.
		/// </summary>
		public User GetUser()
		{
			try
			{
				return new User()
				{
					UserID = UserID,
					Username = Username,
					FirstName = FirstName,
					LastName = LastName,
					Email = Email,
					Mobile = Mobile,
					FullName = FirstName + " " + LastName
				};
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Stores the session and the user, then resets the notification tags, and registers for
		/// notifications only when the user agreed.
		/// </summary>
		public void Login(UserSession userSession)
		{
			try
			{
				// The session GUID is stored upper-cased, so a GUID ending in "ab" is kept ending
				// in "AB".
				UserSessionGUID = userSession.UserSessionGUID.Value.ToString().ToUpper();
				IsLoggedIn = true;
				IsGuestUser = false;
				// SetUser must run before the tag reset below, because ClearAzureNotificationTags
				// reads UserGUID, which SetUser writes.
				SetUser(userSession.User);

				List<Guid> tags = new List<Guid>();
				// The added array is empty, so afterwards the stored list holds just the user's
				// GUID. With an empty or unparsable UserGUID it holds no tags.
				App.SettingsService.ClearAzureNotificationTags();
				App.SettingsService.AddAzureNotificationTags(tags.ToArray());

				if (userSession.User.IsAgreeNotifications)
					AzureNotificationFunctions.RegisterAzureNotification();


			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Clears credentials, session and token. SetUser(null) then blanks the profile and
		/// notification choices before notifications are deregistered.
		/// </summary>
		public void Logout()
		{
			try
			{
				UserGUID = string.Empty;
				UserID = 0;
				Username = string.Empty;
				Password = string.Empty;
				UserSessionGUID = string.Empty;
				IsLoggedIn = false;
				IsGuestUser = false;
				AccessToken = string.Empty;
				SetUser(null);
				AzureNotificationFunctions.DeregisterAzureNotification();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public void LoadTheme()
		{
			try
			{
				// The theme is expected to be the last merged dictionary, because that one is
				// removed and replaced; a dictionary merged after it would be removed instead. An
				// empty list makes Last throw before anything is removed, so the exception goes to
				// HandleException and the resources stay unchanged.
				var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
				if (mergedDictionaries != null)
				{
					var themeResource = mergedDictionaries.ToList().Last();
					mergedDictionaries.Remove(themeResource);
					if (App.SettingsService.IsDarkTheme)
					{
						mergedDictionaries.Add(new DarkTheme());
					}
					else
					{
						mergedDictionaries.Add(new LightTheme());
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Merges GUIDs into the stored JSON list, skipping ones already stored. With stored [A]
		/// and arguments (A, B), A is skipped and the list becomes [A, B]. Repeats within the
		/// arguments themselves are not filtered.
		/// </summary>
		public void AddAzureNotificationTags(params Guid[] guidTags)
		{
			try
			{
				// An empty stored string deserializes to null, so a fresh list is started.
				List<Guid> oldList = JsonConvert.DeserializeObject<List<Guid>>(AzureNotificationTags) ?? new List<Guid>();
				List<Guid> newList = guidTags.Where(x => !oldList.Contains(x)).ToList();
				oldList.AddRange(newList);
				AzureNotificationTags = JsonConvert.SerializeObject(oldList);
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Resets the tag list to empty, then puts back the current user's GUID as the only tag
		/// when UserGUID parses.
		/// </summary>
		public void ClearAzureNotificationTags()
		{
			try
			{
				AzureNotificationTags = string.Empty;

				if (!string.IsNullOrEmpty(UserGUID))
				{
					if (Guid.TryParse(UserGUID, out Guid guid))
						AddAzureNotificationTags(guid);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public string[] GetAzureNotificationTags()
		{
			try
			{
				// Returns the stored GUIDs as strings in stored order; an empty entry gives an
				// empty array.
				List<Guid> listTagGuid = JsonConvert.DeserializeObject<List<Guid>>(AzureNotificationTags) ?? new List<Guid>();
				string[] tags = listTagGuid.Select(x => x.ToString()).ToArray();
				return tags;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// Writes a value into Application.Current.Properties and saves it. For a non-null value
		/// the dictionary entry is set before the first await, so a getter called straight after a
		/// setter already sees it while the save may still be running. A failed save is only
		/// written to the console, not thrown.
		/// </summary>
		async Task AddOrUpdateValueInternal<T>(string key, T value)
		{

			// A null value first removes the key. The assignment below then still stores null,
			// which GetValueOrDefaultInternal treats the same as a missing key.
			if (value == null)
			{
				await Remove(key);
			}

			Application.Current.Properties[key] = value;

			try
			{
				await Application.Current.SavePropertiesAsync();
			}
			catch (Exception ex)
			{
				Console.WriteLine("Unable to save: " + key + " Message: " + ex.Message);
			}
		}

		/// <summary>
		/// Returns the stored value cast to T, or defaultValue when the key is missing or holds
		/// null. For example, a missing IdUserID key makes UserID return 0.
		/// </summary>
		T GetValueOrDefaultInternal<T>(string key, T defaultValue = default(T))
		{
			object value = null;
			if (Application.Current.Properties.ContainsKey(key))
			{
				value = Application.Current.Properties[key];
			}
			return value != null ? (T)value : defaultValue;
		}
		#endregion

		/// <summary>
		/// Removes a key and saves only when its stored value is non-null; any error is written to
		/// the console and swallowed.
		/// </summary>
		async Task Remove(string key)
		{
			try
			{
				if (Application.Current.Properties[key] != null)
				{
					Application.Current.Properties.Remove(key);
					await Application.Current.SavePropertiesAsync();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Unable to remove: " + key + " Message: " + ex.Message);
			}
		}

	}
}
