/*
 * Posts a sign-up record to the API and returns the server's reply. SignUpAsync joins the route
 * given to the base class onto the stored API address. A non-success status yields null, while
 * exceptions are logged and rethrown.
 */
using System;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using JalteTo.Mobile.Core.Exceptions;
using System.Net.Http;
using Newtonsoft.Json;

namespace Cyvolin.Services
{
	public class SignUpService : BaseDataService<UserSignUp>, ISignUpService
	{
		public SignUpService(IRequestProvider requestProvider) : base(requestProvider, "api/MobileUserSignUp", false, false)
		{
		}

		#region Sign Up
		public async Task<UserSignUp> SignUpAsync(UserSignUp param)
		{
			try
			{
				string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
				HttpResponseMessage response = await _requestProvider.PostAsync(uri, param, "");
				if (response.IsSuccessStatusCode)
				{
					string serialized = await response.Content.ReadAsStringAsync();
					// Deserialization runs on a worker thread, using the request provider's shared
					// serializer settings.
					UserSignUp result = await Task.Run(() => JsonConvert.DeserializeObject<UserSignUp>(serialized, RequestProvider.SerializerSettings));
					return result;
				}
				return null;
			}
			catch (Exception ex)
			{
				ExceptionHandler.LogException(ex);
				throw ex;
			}
		}
		#endregion
	}
}
