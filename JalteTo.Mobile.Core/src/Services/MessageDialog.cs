using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace JalteTo.Mobile.Core.Services
{
    /// <summary>
    /// The app's dialogs, shown through the phone's dialogs (UserDialogs.Instance).
    /// </summary>
    public static class MessageDialog
    {
        /// <summary>
        /// Shows the message without waiting for it to be dismissed.
        /// </summary>
        public static void Show(string message, string title = "", string buttonText = "OK")
        {
            UserDialogs.Instance.AlertAsync(message, title, buttonText);
        }

        /// <summary>
        /// Shows all messages together, one per line.
        /// </summary>
        public static void Show(IEnumerable<string> messages, string title = "", string buttonText = "OK")
        {
            Show(string.Join(Environment.NewLine, messages), title, buttonText);
        }

        public static Task ShowAsync(string message, string title, string buttonText)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonText);
        }

        /// <summary>
        /// True when the OK button is chosen.
        /// </summary>
        public static Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }

        /// <summary>
        /// Returns the chosen button's text, the cancel text on cancel, or null when dismissed.
        /// An empty destruction text means there is no such button.
        /// </summary>
        public static Task<string> ActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
        {
            return UserDialogs.Instance.ActionSheetAsync(title, cancel, string.IsNullOrEmpty(destruction) ? null : destruction, buttons);
        }

        /// <summary>
        /// The chosen date, or null when cancelled.
        /// </summary>
        public static async Task<DateTime?> PromptDateAsync(string title, DateTime? selectedDate)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(title, selectedDate);
            return result.Ok ? result.SelectedDate : (DateTime?)null;
        }

        /// <summary>
        /// The entered text (possibly empty), or null when cancelled.
        /// </summary>
        public static async Task<string> PromptStringAsync(string title, string message, string okText, string cancelText, string text, InputType inputType)
        {
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = title,
                Message = message,
                OkText = okText,
                CancelText = cancelText,
                Text = text,
                InputType = inputType
            });
            return result.Ok ? result.Text : null;
        }

        public static void Toast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
