// Stands in for Acr.UserDialogs (not served by NuGet): the phone's own dialogs (alert, confirm,
// action sheet, date and text prompts, toast). There is no phone here, so the host (stubs/Phone,
// or a test) sets UserDialogs.Instance to an IUserDialogs that puts the question to the person
// at the terminal, or answers it from code.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>The keyboard a text prompt asks for.</summary>
    public enum InputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        /// <summary>The text the entry starts with.</summary>
        public string Text { get; set; }
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        /// <summary>False when the prompt was cancelled.</summary>
        public bool Ok { get; }
        public string Text { get; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        /// <summary>False when the prompt was cancelled.</summary>
        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public interface IUserDialogs
    {
        /// <summary>Shows a message; completes when it is dismissed.</summary>
        Task AlertAsync(string message, string title, string okText);

        /// <summary>True for OK, false for cancel.</summary>
        Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText);

        /// <summary>
        /// Returns the chosen button's text, the cancel text on cancel, or null when the sheet is
        /// dismissed. A null destructive text means no such button.
        /// </summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons);

        Task<DatePromptResult> DatePromptAsync(string title, DateTime? selectedDate);

        Task<PromptResult> PromptAsync(PromptConfig config);

        /// <summary>A short message that needs no answer.</summary>
        void Toast(string message);
    }

    public static class UserDialogs
    {
        /// <summary>Set by the host before the app shows any dialog.</summary>
        public static IUserDialogs Instance { get; set; }
    }
}
