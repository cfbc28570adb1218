using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Controls.Converters;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.Tests.Controls
{
    [Collection("Controls")]
    public class CustomViewCellTests
    {
        readonly ScriptedDialogs dialogs = new ScriptedDialogs();
        readonly List<object> changes = new List<object>();
        readonly TappableCell cell;

        /// <summary>A cell the test can tap, as the list does on a phone.</summary>
        class TappableCell : CustomViewCell
        {
            public void SendTapped() => OnTapped();
        }

        public CustomViewCellTests()
        {
            TestPlatform.Init();
            // App-level resources the cell's XAML names.
            Application.Current.Resources["PaddingEntry"] = new Thickness(10);
            Application.Current.Resources["InverseBoolConverter"] = new InverseBoolConverter();
            UserDialogs.Instance = dialogs;
            cell = new TappableCell { Label = "Nickname", Text = "old", CommandValueChanged = new Command(changes.Add) };
        }

        [Theory]
        [InlineData(true, "Neo", "Neo")]
        [InlineData(true, "", "")]
        [InlineData(false, null, "old")]
        public void Text_prompt_stores_the_answer_and_reports_it_unless_cancelled(bool ok, string answer, string expected)
        {
            dialogs.Prompt = c => c.Message == "Nickname" && c.Text == "old" ? new PromptResult(ok, answer) : null;

            cell.SendTapped();

            TestPlatform.Until(() => dialogs.Asked.Count == 1);
            Assert.Equal(expected, cell.Text);
            Assert.Equal(ok ? new object[] { answer } : new object[0], changes);
            Assert.Equal(ok ? answer : null, cell.Value);
        }

        [Fact]
        public void Date_prompt_starts_from_the_value_and_shows_the_picked_date()
        {
            cell.PromptType = CustomViewCellPromptType.Date;
            cell.Value = new DateTime(1990, 1, 2);
            dialogs.DatePrompt = (t, d) => d == new DateTime(1990, 1, 2) ? new DatePromptResult(true, new DateTime(2024, 3, 5)) : null;

            cell.SendTapped();

            TestPlatform.Until(() => changes.Count == 1);
            Assert.Equal(new DateTime(2024, 3, 5), cell.Value);
            Assert.Equal(new DateTime(2024, 3, 5).ToString("dd MMM yyyy"), cell.Text);
            Assert.Equal(cell.Text, changes[0]);
        }

        [Fact]
        public void Without_prompt_a_tap_only_runs_the_command()
        {
            int taps = 0;
            cell.IsPromptEnabled = false;
            cell.CommandTapped = new Command(() => taps++);

            cell.SendTapped();

            Assert.Equal(1, taps);
            Assert.Empty(dialogs.Asked);
            Assert.Equal("old", cell.Text);
        }
    }
}
