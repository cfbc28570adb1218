// Stands in for Plugin.FacebookClient (not served by NuGet): the Facebook sign-in the app calls.
// There is no Facebook on this machine: the sign-in question goes to the Phone host (stubs/Phone)
// or a test through CrossFacebookClient.SignIn, which answers with the user's data as JSON
// (fields id, email, first_name, last_name, ...) or null/empty when the person cancels.
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class FBEventArgs<T> : EventArgs
    {
        public T Data { get; }
        public FacebookActionStatus Status { get; }
        public string Message { get; }

        public FBEventArgs(T data, FacebookActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }
    }

    public class FacebookResponse<T>
    {
        public T Data { get; }
        public FacebookActionStatus Status { get; }
        public string Message { get; }

        public FacebookResponse(T data, FacebookActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }
        event EventHandler<FBEventArgs<string>> OnUserData;
        event EventHandler<FBEventArgs<bool>> OnLogout;
        Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions);
        void Logout();
    }

    public static class CrossFacebookClient
    {
        /// <summary>
        /// Asked with the fields wanted; answers the user's data as JSON, or null/empty when
        /// cancelled.
        /// </summary>
        public static Func<string[], Task<string>> SignIn { get; set; }

        public static IFacebookClient Current { get; } = new FacebookClientManager();

        private class FacebookClientManager : IFacebookClient
        {
            public bool IsLoggedIn { get; private set; }
            public event EventHandler<FBEventArgs<string>> OnUserData;
            public event EventHandler<FBEventArgs<bool>> OnLogout;

            public async Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions)
            {
                string data = SignIn == null ? null : await SignIn(fields);
                var status = string.IsNullOrEmpty(data) ? FacebookActionStatus.Canceled : FacebookActionStatus.Completed;
                IsLoggedIn = status == FacebookActionStatus.Completed;

                OnUserData?.Invoke(this, new FBEventArgs<string>(data, status));
                return new FacebookResponse<string>(data, status);
            }

            public void Logout()
            {
                IsLoggedIn = false;
                OnLogout?.Invoke(this, new FBEventArgs<bool>(true, FacebookActionStatus.Completed));
            }
        }
    }
}
