// Stands in for the phone's own dialogs, browser/share/map, camera and gallery, and the Facebook and
// Google sign-in screens: each question goes to the person through Host.Question (the terminal, or a
// test's answers). An empty answer is a cancel.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Plugin.Media;

namespace Phone
{
    class Dialogs : IUserDialogs
    {
        public Task AlertAsync(string message, string title, string okText)
        {
            Host.Tell($"[{title}] {message} ({okText ?? "OK"})");
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText)
        {
            okText = okText ?? "OK";
            return Task.FromResult(Host.Question($"[{title}] {message}", okText, cancelText ?? "Cancel") == okText);
        }

        /// <summary>
        /// A cancelled sheet (empty answer) gives null here, where Acr.UserDialogs gives the cancel
        /// button's text. A numbered answer counts the buttons first, then destructive, then
        /// cancel, with null entries left out.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons) =>
            Task.FromResult(Host.Question($"[{title}]", buttons.Concat(new[] { destructive, cancel }).ToArray()));

        public Task<DatePromptResult> DatePromptAsync(string title, DateTime? selectedDate)
        {
            var answer = Host.Question($"[{title}] a date, yyyy-mm-dd ({selectedDate:yyyy-MM-dd})");
            bool ok = DateTime.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
            return Task.FromResult(new DatePromptResult(ok, ok ? date : selectedDate ?? DateTime.Today));
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var answer = Host.Question($"[{config.Title}] {config.Message} ({config.Text})");
            return Task.FromResult(new PromptResult(answer != null, answer ?? config.Text));
        }

        public void Toast(string message) => Host.Tell("toast: " + message);
    }

    static class Devices
    {
        public static void Join()
        {
            UserDialogs.Instance = new Dialogs();
            Xamarin.Essentials.PhoneHost.Open = what => Host.Tell("opens " + what);
            CrossMedia.AskForPhoto = source => Task.FromResult(Host.Question($"{source}: the path of a picture file"));
            CrossFacebookClient.SignIn = fields => Task.FromResult(
                Host.Question($"Facebook sign-in: the account as JSON ({string.Join(", ", fields ?? new string[0])})"));
            CrossGoogleClient.SignIn = () =>
            {
                var answer = Host.Question("Google sign-in: the account as JSON (Id, Email, Name, GivenName, FamilyName)");
                return Task.FromResult(answer == null ? null : JsonSerializer.Deserialize<GoogleUser>(answer));
            };
        }
    }
}
