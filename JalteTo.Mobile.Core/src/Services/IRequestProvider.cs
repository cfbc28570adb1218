using System.Net.Http;
using System.Threading.Tasks;

namespace JalteTo.Mobile.Core.Services
{
    public interface IRequestProvider
    {
        /// <summary>
        /// requireToken defaults to true on every method, so pass false for calls that must go
        /// without a token.
        /// </summary>
        Task<TResult> GetAsync<TResult>(string uri, bool requireToken = true);
        Task<TResult> PostAsync<TResult>(string uri, object data = null, string header = "", bool requireToken = true);
        /// <summary>
        /// Unlike the generic overloads, this returns the raw response for the caller to inspect.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(string uri, object data, string header = "", bool requireToken = true);
        /// <summary>
        ///     This allows you to specify the object to serialize first, e.g to supply the derived type instead of the base type.
        /// </summary>
        Task<TResult> PostAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true);
        Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret, bool requireToken = true);
        /// <summary>
        /// Body and result share the type TResult, so the response is read as the type that was
        /// sent.
        /// </summary>
        Task<TResult> PutAsync<TResult>(string uri, TResult data, string header = "", bool requireToken = true);
        Task DeleteAsync(string uri, bool requireToken = true);
    }
}
