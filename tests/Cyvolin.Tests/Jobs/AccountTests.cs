/*
 * Account tests run end to end: each builds a Harness, which starts the API on its seed data and
 * the app on the Phone host, signs in, and then taps and types through the screens. Assertions
 * read three places: the rendered screen, Shown (alerts, toasts, opened links) and the server's
 * Store, whose records are read with G and Ints. Phone.Host.Answers is filled before a tap to
 * supply what a prompt, picker or sign-in dialog will return. AtOnce runs several actions in one
 * main-thread turn to mimic taps faster than the app answers.
 */
using System;
using System.Linq;
using CyvolinApi;
using Xunit;
using static CyvolinApi.Store;

namespace Cyvolin.Tests.Jobs
{
    /// <summary>
    /// Jobs 20-30 of JOBS.md: points (QR scan, balance and movements), notifications, contact us, about,
    /// the profile and what it opens, each done through the Phone against CyvolinApi.
    /// </summary>
    public class AccountTests
    {
        static Harness Home() => new Harness().SignIn();

        /// <summary>Home, then the profile (the initials of the seeded user).</summary>
        static Harness Profile()
        {
            var h = Home();
            h.Tap("\"TT\"");
            return h;
        }

        /// <summary>
        /// User 1 is the account SignIn uses, so its server record shows what a save sent.
        /// </summary>
        static System.Text.Json.Nodes.JsonObject Tester(Harness h) => h.Store.User(1);

        [Fact]
        public void ScanQrCode_AddsItsPointsOnce()
        {
            using var h = Home();
            h.Tap("Scan a QR code");
            h.Screen.Scan("CYV-WELCOME-2026");
            Assert.Contains("You have earned 100 points.", h.Shown);
            // The balance button's label is the point total: the seeded 50 plus the 100 just
            // earned gives 150.
            Assert.True(h.Screen.Find("button \"150\"") > 0, h.Screen.Render());

            h.Tap("Scan a QR code");
            h.Screen.Scan("CYV-WELCOME-2026");
            Assert.Contains("You have already earned the points of this QR code.", h.Shown);
            // The second scan added no movement, so the server's movements for user 1 still sum to
            // 150.
            Assert.Equal(150, h.Store.MovementsOf(1).Sum(m => G<int>(m, "Points")));

            // Clearing the log makes the checks below see only the third scan's messages. It is
            // locked because Shown reads it under the same lock.
            lock (Phone.Host.Log) Phone.Host.Log.Clear();
            h.Tap("Scan a QR code");
            // Both hook calls happen in one main-thread turn, like a scanner reporting one code
            // twice. Only one award may result, so no already-earned message may appear.
            h.AtOnce<object>(_ => { Phone.Host.ScanHook("CYV-STORE-500"); Phone.Host.ScanHook("CYV-STORE-500"); });   // seen twice
            Assert.Contains("You have earned 500 points.", h.Shown);
            Assert.DoesNotContain("already earned", h.Shown);
        }

        [Theory]
        [InlineData("NO-SUCH-CODE", "This QR code is not valid.")]
        [InlineData("CYV-SUMMER-2025", "This QR code has expired.")]
        [InlineData("CYV-LAUNCH-2029", "This QR code is not valid yet.")]
        public void ScanQrCode_RefusesCodesThatGiveNoPoints(string code, string message)
        {
            using var h = Home();
            h.Tap("Scan a QR code");
            h.Screen.Scan(code);
            Assert.Contains(message, h.Shown);
            // A refused code leaves the balance button at the seeded 50.
            Assert.True(h.Screen.Find("button \"50\"") > 0, h.Screen.Render());
        }

        [Fact]
        public void Points_BalanceAndMovements_FilteredByDate()
        {
            using var h = Home();
            h.Tap("Scan a QR code");
            h.Screen.Scan("CYV-STORE-500");
            // The seeded 50 plus the 500 just earned gives the 550 label, and tapping it opens the
            // balance and movements.
            h.Tap("button \"550\"");
            var page = h.Screen.Render();
            Assert.Contains("550 pts", page);
            Assert.Contains("In-store purchase", page);
            Assert.Contains("Sign-up bonus", page);

            // Turning the switch on enables the date range; the first date field is then set to
            // today.
            h.Screen.Toggle(h.Screen.Find("switch off"));
            h.Screen.Pick(h.Screen.Find("date"), DateTime.Today.ToString("yyyy-MM-dd"));
            Assert.DoesNotContain("In-store purchase", h.Screen.Render());   // a new range clears the list until refreshed
            // Tapping this icon reloads the movements for the new range.
            h.Tap("\U000F0450");
            page = h.Screen.Render();
            Assert.Contains("In-store purchase", page);
            Assert.DoesNotContain("Sign-up bonus", page);                   // 1 Nov 2026, before the range
        }

        [Fact]
        public void PointsAndNotifications_LongerThanAPage_LoadTheRest()
        {
            // The rows go into the Store before sign-in, so the first loads already see them.
            using var h = new Harness();
            for (int i = 1; i <= 60; i++)
            {
                // Each added movement is worth 1 point, so the balance becomes 50 + 60 = 110, the
                // label tapped below. With the seeded sign-up bonus, the list has 61 rows.
                h.Store.Movements.Add(new System.Text.Json.Nodes.JsonObject { ["UserID"] = 1, ["Points"] = 1, ["Description"] = $"Purchase {i}",
                    ["TransactionDate"] = new DateTime(2026, 11, 2).AddHours(i), ["SystemPointTypeID"] = 2 });
                // Sixty unread notifications for user 1 plus the seeded 5 unread give the 65 label
                // tapped below.
                h.Store.Notifications.Add(new System.Text.Json.Nodes.JsonObject { ["FSMNotificationID"] = 100 + i, ["Subject"] = $"Offer {i}",
                    ["NotificationDateTime"] = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero).AddHours(i), ["UserIDs"] = new System.Text.Json.Nodes.JsonArray(1) });
            }
            h.SignIn();
            h.Tap("button \"110\"");
            Assert.Contains("Sign-up bonus", h.Screen.Render());              // the 61st movement, on the second page of 50
            h.Screen.Back();
            h.Tap("button \"65\"");
            Assert.Contains("Welcome to Cyvolin", h.Screen.Render());         // the oldest, past the first page of 30
        }

        [Fact]
        public void Notifications_ReadOneThenMarkAllRead()
        {
            using var h = Home();
            // The bell shows the seeded unread count of 5. Reading one notification drops the
            // server's count to 4.
            h.Tap("button \"5\"");
            h.Tap("Redeem your points");
            Assert.Contains("New gift items are waiting.", h.Screen.Render());
            Assert.Equal(4, h.Store.Unread(1));
            h.Tap("View Gifts");                                           // the notification's action opens its target
            Assert.Contains("Travel kit", h.Screen.Render());

            h.Screen.Back();
            // The two Backs leave the gift list and the opened notification, returning to the list
            // that holds Mark All as Read.
            h.Screen.Back();
            h.Tap("Mark All as Read");
            h.Screen.Back();
            // With nothing unread, neither the old count 5 nor 4 labels any button on home.
            Assert.Equal(0, h.Screen.Find("button \"5\""));
            Assert.Equal(0, h.Screen.Find("button \"4\""));
            Assert.Equal(0, h.Store.Unread(1));
        }

        [Fact]
        public void ContactUs_StoresTheMessage_EmptyTextRefused()
        {
            using var h = Home();
            h.Menu("About");
            h.Tap("Contact Us");
            h.Tap("Submit");
            // The empty form stores nothing on the server.
            Assert.Contains("Content is required.", h.Shown);
            Assert.Empty(h.Store.Contacts);

            h.Screen.Type(h.Screen.Find("entry"), "Hello");
            h.Screen.Type(h.Screen.Find("editor"), "I love the app");
            // CommandSend runs twice in one main-thread turn. Assert.Single below shows that the
            // second run stored no duplicate.
            h.AtOnce<Cyvolin.ViewModels.ContactUsViewModel>(vm => { vm.CommandSend.Execute(null); vm.CommandSend.Execute(null); });   // two quick taps on Submit
            Assert.Contains("Thank you Tess, your message has been sent.", h.Shown);
            var sent = Assert.Single(h.Store.Contacts);
            Assert.Equal("I love the app", G<string>(sent, "Content"));
        }

        [Fact]
        public void About_ThemeSwitchKeptAfterRestart_LinkAndShareOpen()
        {
            using var h = Home();
            h.Menu("About");
            h.Tap("FAQ");
            h.Tap("Share the App");
            // Both the FAQ link and the share request are recorded in Shown, so they can be
            // checked here.
            Assert.Contains("faq.html", h.Shown);
            Assert.Contains("share: ", h.Shown);
            Assert.Contains("Dark", h.Screen.Render());
            h.Tap("Theme");
            Assert.Contains("Light", h.Screen.Render());

            // Restart stops the app and starts it on the same data folder with a fresh view-model
            // container. Light surviving therefore shows that the choice was stored in that folder
            // and not held in memory.
            h.Restart();
            h.Menu("About");
            Assert.Contains("Light", h.Screen.Render());
        }

        [Theory]
        [InlineData("Save", "Tessa")]
        [InlineData("Cancel", "Tess")]
        public void Profile_NicknameEdited_SavedOrCancelled(string button, string nickname)
        {
            using var h = Profile();
            // The queued text is what the nickname prompt returns. Save sends it to the server,
            // while Cancel leaves the seeded nickname both there and on screen.
            Phone.Host.Answers.Enqueue("Tessa");
            h.Tap("Nickname");
            h.Tap(button);
            Assert.Equal(nickname, G<string>(Tester(h), "Nickname"));
            Assert.Contains(nickname, h.Screen.Render());
            // Either button ends the edit, so no Save is left on the screen.
            Assert.Equal(0, h.Screen.Find("Save"));
        }

        [Fact]
        public void Profile_BirthdayPickedWithTheDatePicker_Saved()
        {
            using var h = Profile();
            h.Tap("Date of Birth");
            // Only the year is picked, so the day and month stay as the picker had them.
            h.Screen.Pick(h.Screen.Find("picker \"Year\""), "1991");
            h.Tap("Accept");
            Assert.Contains("01 May 1991", h.Screen.Render());
            h.Tap("Save");
            Assert.Equal(new DateTime(1991, 5, 1), G<DateTime>(Tester(h), "DateOfBirth"));
        }

        [Fact]
        public void Profile_EmailChange_SavedOnceTheOtpIsEntered()
        {
            using var h = Profile();
            Phone.Host.Answers.Enqueue("tess.new@example.com");
            h.Tap("Email");
            h.Tap("Save");
            // Save only asks for the one-time code; the server keeps the old email until the code
            // is entered.
            Assert.Equal("tester@example.com", G<string>(Tester(h), "Email"));   // not before the code

            // The Store holds exactly one pending code, read straight from the server. D4 pads it
            // to four digits, so 42 would become 0042.
            var code = h.Store.Otps.Values.Single().Code.ToString("D4");
            int first = h.Screen.Find("entry");
            // The four code boxes are consecutive entries. Typing the last digit submits with no
            // Save tap, which is why the email changes right after the loop.
            for (int i = 0; i < 4; i++) h.Screen.Type(first + i, code[i].ToString());
            Assert.Equal("tess.new@example.com", G<string>(Tester(h), "Email"));
            Assert.Equal(0, h.Screen.Find("Save"));
        }

        [Fact]
        public void Profile_GoogleLinkedThenUnlinked_SavedOnTheServer()
        {
            using var h = Profile();
            // The queued JSON is the Google account that the sign-in dialog returns.
            Phone.Host.Answers.Enqueue("{\"Id\":\"g-77\",\"Email\":\"tester@example.com\",\"GivenName\":\"Tess\"}");
            h.Tap("Google");
            h.Tap("Save");
            Assert.Equal("g-77", G<string>(Tester(h), "GoogleId"));

            // With Google linked, tapping it again asks for a confirmation, and the queued Yes
            // answers it.
            Phone.Host.Answers.Enqueue("Yes");
            h.Tap("Google");
            h.Tap("Save");
            Assert.True(string.IsNullOrEmpty(G<string>(Tester(h), "GoogleId")));
        }

        [Fact]
        public void Profile_ChangePassword_NewOneSignsIn()
        {
            using var h = Profile();
            h.Tap("Change Password");
            // The three entries are consecutive: the current password, the new one, then its
            // confirmation.
            h.Screen.Type(h.Screen.Find("entry"), Harness.Password);
            h.Screen.Type(h.Screen.Find("entry") + 1, "NewPass#99");
            h.Screen.Type(h.Screen.Find("entry") + 2, "NewPass#99");
            h.Tap("Accept");
            Assert.Contains("Your password has been changed.", h.Shown);

            // Signing out and back in with the new password proves that the server stored it.
            h.Menu("Sign Out");
            h.Type("Username", Harness.Email);
            h.Type("Password", "NewPass#99");
            h.Tap("Sign In");
            Assert.Contains("Hello Tess", h.Screen.Render());
        }

        [Fact]
        public void Profile_NotificationPreferences_SavedWithTheProfile()
        {
            using var h = Profile();
            h.Tap("Notification Preferences");
            h.Tap("Recipes");
            h.Screen.Tap(1);                                                  // back
            h.Tap("Save");
            // Tapping Recipes turns that preference off, while Events keeps its seeded value.
            Assert.False(G<bool>(Tester(h), "IsAgreeNotifications_Recipes"));
            Assert.True(G<bool>(Tester(h), "IsAgreeNotifications_Events"));
        }

        /// <summary>
        /// Expected IDs are the whole saved list, sorted. Picking Dairy gives 1, 5 and 6, shown as
        /// two allergens, while None leaves only ID 1 and shows N/A.
        /// </summary>
        [Theory]
        [InlineData("Dairy", new[] { 1, 5, 6 }, "Nuts, Dairy")]
        [InlineData("None", new[] { 1 }, "N/A")]
        public void Profile_Allergens_SavedWithTheProfile(string tap, int[] profiles, string shown)
        {
            using var h = Profile();
            h.Tap("Allergens");
            h.Tap(tap);
            h.Tap("Accept");
            Assert.True(h.Screen.Find("Allergens | " + shown) > 0, h.Screen.Render());
            h.Tap("Save");
            Assert.Equal(profiles, Ints(Tester(h), "ProductProfileIDs").OrderBy(i => i));
        }

        [Fact]
        public void Offline_EachPageSaysLoadingFailed_AndTheAppGoesOn()
        {
            using var h = Profile();
            // From here on, the API is stopped and every request fails. Each page must report this
            // with a toast, and no app error may be logged.
            h.Offline();
            Phone.Host.Answers.Enqueue("{\"Id\":\"g-77\",\"Email\":\"tester@example.com\",\"GivenName\":\"Tess\"}");
            h.Tap("Google");
            h.Tap("Account Removal Request");                                 // its reasons
            h.Screen.Back();
            h.Screen.Back();
            h.Tap("button \"50\"");                                           // the points balance
            h.Screen.Back();
            h.Tap("button \"\"");                                             // notifications: the unread count is unknown now
            h.Tap("Mark All as Read");
            Assert.Contains("toast: Loading data failed.", h.Shown);
            Assert.DoesNotContain("app error", h.Shown);
        }

        [Fact]
        public void Profile_EmailChange_Offline_TheCodeIsClearedAndAskedAgain()
        {
            using var h = Profile();
            Phone.Host.Answers.Enqueue("tess.new@example.com");
            h.Tap("Email");
            h.Tap("Save");                                                    // the code page opens online
            // The server stops after the code page has opened, so submitting the four digits
            // fails.
            h.Offline();
            int first = h.Screen.Find("entry");
            for (int i = 0; i < 4; i++) h.Screen.Type(first + i, "1");
            Assert.Contains("toast: Loading data failed.", h.Shown);
            Assert.DoesNotContain("entry \"\": 1", h.Screen.Render());       // cleared for another try
            h.Screen.Back();
            h.Tap("Save");                                                    // a new code is asked for offline
            Assert.DoesNotContain("app error", h.Shown);
        }

        [Fact]
        public void AccountRemoval_NeedsAReason_ThenTheAccountIsRefusedAtLogin()
        {
            using var h = Profile();
            h.Tap("Account Removal Request");
            h.Tap("Submit");
            Assert.Contains("Reason is required.", h.Shown);
            Assert.Empty(h.Store.Removals);

            h.Screen.Pick(h.Screen.Find("picker"), "Privacy concerns");
            h.Tap("Submit");
            Assert.Contains("Your account removal request has been sent.", h.Shown);
            // The picked reason arrives on the server as ReasonID 2.
            Assert.Equal(2, G<int>(Assert.Single(h.Store.Removals), "ReasonID"));

            h.Screen.Back();
            h.Screen.Back();
            Assert.True(h.Screen.Find("button \"5\"") > 0, h.Screen.Render());   // still signed in until sign-out
            // A Google ID is set straight on the server record, so the Google sign-in below
            // reaches the same deactivated account.
            Tester(h)["GoogleId"] = "g-77";
            h.Menu("Sign Out");
            // Password sign-in is refused after sign-out, because the removal request deactivated
            // the account.
            h.SignIn();
            Assert.Contains("This account has been deactivated.", h.Shown);
            // Clearing the log shows that the second refusal message comes from the Google sign-in
            // alone.
            lock (Phone.Host.Log) Phone.Host.Log.Clear();
            Phone.Host.Answers.Enqueue("{\"Id\":\"g-77\",\"Email\":\"tester@example.com\",\"GivenName\":\"Tess\"}");
            h.Tap("Google");
            Assert.Contains("This account has been deactivated.", h.Shown);
            Assert.Equal(0, h.Screen.Find("Hello Tess"));
        }
    }
}
