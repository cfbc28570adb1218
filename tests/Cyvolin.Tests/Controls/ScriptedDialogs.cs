using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Cyvolin.Tests.Controls
{
    /// <summary>Answers the prompts from code and records what was asked.</summary>
    class ScriptedDialogs : IUserDialogs
    {
        public Func<PromptConfig, PromptResult> Prompt = c => new PromptResult(false, null);
        public Func<string, DateTime?, DatePromptResult> DatePrompt = (t, d) => new DatePromptResult(false, default);
        public readonly List<string> Asked = new List<string>();

        public Task AlertAsync(string message, string title, string okText) { Asked.Add(message); return Task.CompletedTask; }
        public Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText) { Asked.Add(message); return Task.FromResult(false); }
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons) { Asked.Add(title); return Task.FromResult<string>(null); }
        public Task<DatePromptResult> DatePromptAsync(string title, DateTime? selectedDate) { Asked.Add(title); return Task.FromResult(DatePrompt(title, selectedDate)); }
        public Task<PromptResult> PromptAsync(PromptConfig config) { Asked.Add(config.Message); return Task.FromResult(Prompt(config)); }
        public void Toast(string message) => Asked.Add(message);
    }
}
