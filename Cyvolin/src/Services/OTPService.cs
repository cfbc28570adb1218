/*
 * Runs a two-step one-time-code check with the server. Generate_OTP posts the request and keeps
 * the server's reply in _generated. Validate_OTP writes the typed code into that same object and
 * posts it back. Calling Validate before any successful Generate returns a default OTPResult, and
 * each Generate replaces the kept reply, so only the latest request can be validated.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    /// <summary>
    /// The server mails the code and answers with the request's GUID; the typed code is checked
    /// against the last request generated here.
    /// </summary>
    public class OTPService : IOTPService
    {
        private const string ApiUrlBase = "api/OTP";

        private readonly IRequestProvider _requestProvider;
        private OTPModel _generated;

        public OTPService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        public async Task<OTPResult> Generate_OTP(OTPModel otp)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "Generate");

                _generated = await _requestProvider.PostAsync<OTPModel>(uri, otp);

                // A null reply or Guid.Empty counts as failure; only a real GUID means the code
                // was sent.
                return new OTPResult() { IsSuccessful = _generated != null && _generated.GUID != Guid.Empty };
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<OTPResult> Validate_OTP(int otp)
        {
            try
            {
                if (_generated == null)
                    return new OTPResult();

                // The kept object is changed in place, so a second attempt resends the same GUID
                // with the new code.
                _generated.OTP = otp;
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "Validate");

                return await _requestProvider.PostAsync<OTPResult>(uri, _generated);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
