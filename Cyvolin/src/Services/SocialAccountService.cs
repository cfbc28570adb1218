/*
 * Wraps the Facebook, Google and Apple sign-in clients and turns their callbacks into this class's
 * own events. Facebook login attaches the user-data handler, logs out any existing session, then
 * requests the email and name fields. Its handler parses the returned JSON into a FacebookProfile
 * and raises both Facebook data events. Google login likewise logs out, attaches a handler and
 * raises OnGoogleProfileReceived for a completed result with data. The logout methods attach a
 * one-shot handler before logging out, and Apple sign-in is passed straight to a platform service
 * from DependencyService.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Forms;

namespace Cyvolin.Services
{
	public class SocialAccountService
	{
		/// <summary>
		/// The client instances are taken once, when this object is created.
		/// </summary>
		IFacebookClient _facebookService = CrossFacebookClient.Current;
		IGoogleClientManager _googleService = CrossGoogleClient.Current;
		IAppleSignInService _appleSignInService = DependencyService.Get<IAppleSignInService>();

		public event EventHandler<FBEventArgs<string>> OnFacebookUserData;
		public event EventHandler<FacebookProfile> OnFacebookProfileReceived;
		public event EventHandler<bool> OnFacebookLogin;
		public event EventHandler<bool> OnFacebookLogout;

		private string[] fbRequestFields = { "email", "first_name", "last_name" };
		private string[] fbPermisions = { "email", "public_profile" };

		public async Task<FacebookResponse<string>> LoginFacebook()
		{
			try
			{
				// Removing before adding keeps exactly one subscription of this handler, however
				// often login is called.
				_facebookService.OnUserData -= _facebookService_OnUserData;
				_facebookService.OnUserData += _facebookService_OnUserData;

				// An existing session is closed first, so the data request starts from a
				// logged-out client.
				if (_facebookService.IsLoggedIn)
					_facebookService.Logout();

				FacebookResponse<string> response = await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions);

				return response;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public void LogoutFacebook()
		{
			try
			{
				_facebookService.OnLogout -= _facebookService_OnLogout;
				_facebookService.OnLogout += _facebookService_OnLogout;

				if (_facebookService.IsLoggedIn)
					_facebookService.Logout();

			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		private void _facebookService_OnLogout(object sender, FBEventArgs<bool> e)
		{
			try
			{
				// The handler detaches itself, so each LogoutFacebook call produces one callback.
				_facebookService.OnLogout -= _facebookService_OnLogout;

				if (e == null)
					return;

				bool status = false;

				// Any status other than Completed shows the message as a toast and reports false
				// to OnFacebookLogout.
				if (e.Status != FacebookActionStatus.Completed)
					MessageDialog.Toast(e.Message);
				else
				{
					status = true;
				}

				OnFacebookLogout?.Invoke(sender, status);
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		async void _facebookService_OnUserData(object sender, FBEventArgs<string> e)
		{
			try
			{
				if (e != null && e.Status == FacebookActionStatus.Completed)
				{
					// Only completed results are parsed. Errors here go to HandleException instead
					// of being rethrown, because this async void handler has no caller to receive
					// them.
					var facebookProfile = await Task.Run(() => JsonConvert.DeserializeObject<FacebookProfile>(e.Data));

					OnFacebookUserData?.Invoke(sender, e);
					OnFacebookProfileReceived?.Invoke(sender, facebookProfile);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		//GOOGLE
		public event EventHandler<GoogleUser> OnGoogleProfileReceived;
		public event EventHandler<bool> OnGoogleLogout;

		public async Task<GoogleResponse<GoogleUser>> LoginGoogleAsync()
		{
			try
			{
				if (_googleService.IsLoggedIn)
				{
					_googleService.Logout();
				}
				_googleService.OnLogin -= _googleService_OnLogin;
				_googleService.OnLogin += _googleService_OnLogin;
				var response = await _googleService.LoginAsync();
				return response;
			}
			catch (Exception)
			{
				// Any exception from logout or login is swallowed and reported as a null response.
				return null;
			}
		}

		private void _googleService_OnLogout(object sender, EventArgs e)
		{
			try
			{
				_googleService.OnLogout -= _googleService_OnLogout;
				OnGoogleLogout?.Invoke(sender, true);
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public void LogoutGoogle()
		{
			try
			{
				_googleService.OnLogout -= _googleService_OnLogout;
				_googleService.OnLogout += _googleService_OnLogout;

				if (_googleService.IsLoggedIn)
					_googleService.Logout();
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		private void _googleService_OnLogin(object sender, GoogleClientResultEventArgs<GoogleUser> e)
		{
			try
			{
				// Incomplete or empty results return early and leave the handler attached, so a
				// later completed login still reaches OnGoogleProfileReceived.
				if (e == null || e.Status != GoogleActionStatus.Completed || e.Data == null)
					return;

				_googleService.OnLogin -= _googleService_OnLogin;
				OnGoogleProfileReceived?.Invoke(sender, e.Data);
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}

		public async Task<AppleAccount> LoginAppleAsync()
		{
			try
			{
				AppleAccount account = await _appleSignInService.SignInAsync();
				return account;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}
	}
}
