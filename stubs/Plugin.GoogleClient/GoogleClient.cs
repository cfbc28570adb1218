// Stands in for Plugin.GoogleClient (not served by NuGet): the Google sign-in the app calls.
// There is no Google on this machine: the sign-in question goes to the Phone host (stubs/Phone)
// or a test through CrossGoogleClient.SignIn, which answers with the account, or null when the
// person cancels.
using System;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Email { get; set; }
    }
}

namespace Plugin.GoogleClient
{
    public enum GoogleActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class GoogleResponse<T>
    {
        public T Data { get; }
        public GoogleActionStatus Status { get; }
        public string Message { get; }

        public GoogleResponse(T data, GoogleActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }
    }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public T Data { get; }
        public GoogleActionStatus Status { get; }
        public string Message { get; }

        public GoogleClientResultEventArgs(T data, GoogleActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }
    }

    public interface IGoogleClientManager
    {
        bool IsLoggedIn { get; }
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;
        event EventHandler OnLogout;
        Task<GoogleResponse<GoogleUser>> LoginAsync();
        void Logout();
    }

    public static class CrossGoogleClient
    {
        /// <summary>
        /// Answers the account signed in with, or null when cancelled.
        /// </summary>
        public static Func<Task<GoogleUser>> SignIn { get; set; }

        public static IGoogleClientManager Current { get; } = new GoogleClientManager();

        private class GoogleClientManager : IGoogleClientManager
        {
            public bool IsLoggedIn { get; private set; }
            public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;
            public event EventHandler OnLogout;

            public async Task<GoogleResponse<GoogleUser>> LoginAsync()
            {
                GoogleUser user = SignIn == null ? null : await SignIn();
                var status = user == null ? GoogleActionStatus.Canceled : GoogleActionStatus.Completed;
                IsLoggedIn = user != null;

                OnLogin?.Invoke(this, new GoogleClientResultEventArgs<GoogleUser>(user, status));
                return new GoogleResponse<GoogleUser>(user, status);
            }

            public void Logout()
            {
                IsLoggedIn = false;
                OnLogout?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
