/*
 * Taps a CustomViewCell subclass on the main thread and reads the dialog it raised from Host.Log.
 * Each answer is queued in Host.Answers before the tap. Every value the cell reports through
 * CommandValueChanged is collected in changes, so a test can check both what was asked and what
 * was reported.
 */
using System;
using System.Collections.Generic;
using Cyvolin.Tests.Services;
using JalteTo.Mobile.Controls;
using JalteTo.Mobile.Controls.Converters;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.Tests.Controls
{
    /// <summary>The prompts are the phone's dialogs (stubs/Phone), answered from Host.Answers.</summary>
    [Collection("Controls")]
    public class CustomViewCellTests : PhoneTest
    {
        readonly List<object> changes = new List<object>();
        readonly TappableCell cell;

        /// <summary>A cell the test can tap, as the list does on a phone.</summary>
        class TappableCell : CustomViewCell
        {
            /// <summary>
            /// Exposes OnTapped so a test can raise the tap that a list would send.
            /// </summary>
            public void SendTapped() => OnTapped();
        }

        public CustomViewCellTests()
        {
            // App-level resources the cell's XAML names.
            Application.Current.Resources["PaddingEntry"] = new Thickness(10);
            Application.Current.Resources["InverseBoolConverter"] = new InverseBoolConverter();
            // Label "Nickname" and Text "old" together give the prompt title "Nickname (old)"
            // checked below. Each value reported through CommandValueChanged lands in changes.
            cell = new TappableCell { Label = "Nickname", Text = "old", CommandValueChanged = new Command(changes.Add) };
        }

        /// <summary>
        /// Joins the phone's log lines while holding the lock on Host.Log.
        /// </summary>
        static string Asked { get { lock (Host.Log) return string.Join("\n", Host.Log); } }

        /// <summary>
        /// An empty answer counts as cancelled. Text then stays "old", nothing is reported, and
        /// Value stays null. An answer such as "Neo" becomes Text and Value and is reported once.
        /// </summary>
        [Theory]
        [InlineData("Neo", "Neo")]
        [InlineData("", "old")] // cancelled
        public void Text_prompt_stores_the_answer_and_reports_it_unless_cancelled(string answer, string expected)
        {
            Host.Answers.Enqueue(answer);

            OnMain(cell.SendTapped);

            Assert.Contains("Nickname (old)", Asked);
            Assert.Equal(expected, cell.Text);
            bool ok = answer != "";
            Assert.Equal(ok ? new object[] { answer } : new object[0], changes);
            Assert.Equal(ok ? answer : null, cell.Value);
        }

        /// <summary>
        /// The prompt shows the current Value as 1990-01-02. The answer "2024-03-05" becomes Value,
        /// and Text is that date as "dd MMM yyyy" in the current culture. What is reported is that
        /// Text, not the DateTime.
        /// </summary>
        [Fact]
        public void Date_prompt_starts_from_the_value_and_shows_the_picked_date()
        {
            cell.PromptType = CustomViewCellPromptType.Date;
            cell.Value = new DateTime(1990, 1, 2);
            Host.Answers.Enqueue("2024-03-05");

            OnMain(cell.SendTapped);

            Assert.Contains("(1990-01-02)", Asked);
            Assert.Equal(new DateTime(2024, 3, 5), cell.Value);
            Assert.Equal(new DateTime(2024, 3, 5).ToString("dd MMM yyyy"), cell.Text);
            Assert.Equal(new object[] { cell.Text }, changes);
        }

        /// <summary>
        /// With IsPromptEnabled off, a tap runs CommandTapped once, logs no dialog and leaves Text
        /// as it was.
        /// </summary>
        [Fact]
        public void Without_prompt_a_tap_only_runs_the_command()
        {
            int taps = 0;
            cell.IsPromptEnabled = false;
            cell.CommandTapped = new Command(() => taps++);

            OnMain(cell.SendTapped);

            Assert.Equal(1, taps);
            Assert.Equal("", Asked);
            Assert.Equal("old", cell.Text);
        }
    }
}
