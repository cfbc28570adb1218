/*
 * Exercises sign-in, sign-up, password reset, Google sign-in, sign-out and push registration
 * through the phone harness. Each test starts a fresh Harness and acts through taps and typing. It
 * checks the rendered screen, the Harness's Shown output, or the server store's sessions, one-time
 * codes, contacts and push installations. Google answers are queued on Host.Answers before the
 * Google button is tapped. The server clock can be moved through Store.Now to make a code expire.
 */
using System;
using System.Linq;
using CyvolinApi;
using Phone;
using Xunit;

namespace Cyvolin.Tests.Jobs
{
    /// <summary>Jobs 1-6, 31, 32: signing in, signing up, signing out and push, through the phone.</summary>
    public class SignInTests
    {
        /// <summary>
        /// The tags the push registration must carry: the signed-in user's GUID and the GUID of
        /// that user's preference.
        /// </summary>
        const string TessGuid = "a93d9b67-89d6-4497-b5ca-1578a7d33e64", VeganGuid = "e9a60c35-2792-494e-a08f-87c827b3ea45";


        static void SignOut(Harness h) => h.Menu("Sign Out");

        /// <summary>Types the code the server mailed (its log) into the four OTP boxes; the last one submits.</summary>
        static void EnterOtp(Harness h)
        {
            // Uses the most recently issued code. Last throws if none was issued, and a code
            // shorter than four characters makes code[i] throw below.
            string code = h.Store.Otps.Values.Last().Code.ToString();
            int first = h.Screen.Find("entry");
            // The four code boxes are taken to be consecutive elements starting at the first
            // entry. Typing into the fourth one submits.
            for (int i = 0; i < 4; i++) h.Screen.Type(first + i, code[i].ToString());
        }

        [Fact]
        public void EmailLogin_OpensTheShellWithTheNickname()
        {
            using var h = new Harness();
            h.SignIn();
            Assert.Contains("Hello Tess", h.Screen.Render());
            // Restarting the app with the session stored must go straight to the shell, not to the
            // login page.
            Assert.Contains("Hello Tess", h.Restart().Render());      // job 1: a signed-in start opens the shell
        }

        [Theory]
        [InlineData(Harness.Email, "wrong", "The password is wrong.")]
        [InlineData("nobody@example.com", Harness.Password, "The user was not found.")]
        public void EmailLogin_Refused_SaysWhy(string email, string password, string message)
        {
            using var h = new Harness();
            h.SignIn(email, password);
            // The refusal reason appears in Shown, and the login page stays open.
            Assert.Contains(message, h.Shown);
            Assert.Contains("Sign In", h.Screen.Render());
        }

        [Fact]
        public void EmailLogin_EmptyFields_AreRequired()
        {
            using var h = new Harness();
            h.Tap("Sign In");
            var page = h.Screen.Render();
            Assert.Contains("Username is required.", page);
            Assert.Contains("Password is required.", page);
            // Validation stops the request, so the server never creates a session.
            Assert.Empty(h.Store.Sessions);
        }

        [Fact]
        public void Guest_OpensTheShell_AndSignsOut()
        {
            using var h = new Harness();
            h.Tap("Continue as guest");
            // A guest also gets a Sign Out entry in the menu, and using it returns to the login
            // page.
            Assert.Contains("Sign Out", h.Screen.Menu());
            h.Screen.Tap(h.Screen.Find("Sign Out"));
            Assert.Contains("Continue as guest", h.Screen.Render());
        }

        [Fact]
        public void ForgotPassword_WithOtp_NewPasswordWorksAtNextLogin()
        {
            using var h = new Harness();
            void Request()
            {
                h.Tap("Forgot Password");
                h.Type("Email", Harness.Email);
                // The new-password and confirm boxes are taken to be the two elements right after
                // the Email entry.
                int next = h.Screen.Find("Email") + 1;
                h.Screen.Type(next, "NewPass#123");
                h.Screen.Type(next + 1, "NewPass#123");
                h.Tap("Accept");
            }
            Request();
            // The server clock moves 10 minutes ahead, so the code just issued is already past its
            // lifetime when it is checked.
            h.Store.Now = () => DateTimeOffset.UtcNow.AddMinutes(10);       // the code is typed after it expired
            EnterOtp(h);
            Assert.Contains("The verification code has expired.", h.Shown);
            // Restores the real clock before trying again.
            h.Store.Now = () => DateTimeOffset.UtcNow;
            h.Screen.Back();
            // Goes back twice so that Request runs the form again and a fresh code is issued,
            // which EnterOtp then reads as the last one.
            h.Screen.Back();

            Request();
            EnterOtp(h);
            Assert.Contains("Please sign in with your new password", h.Shown);

            h.SignIn(Harness.Email, "NewPass#123");
            Assert.Contains("Hello Tess", h.Screen.Render());
        }

        [Fact]
        public void SignUp_FourSteps_ThenLogsInAgain()
        {
            using var h = new Harness();
            h.Tap("Sign Up Now");
            // Next on the empty first step must be refused with the first-name message.
            h.Tap("Next");
            Assert.Contains("First Name is required.", h.Shown);

            h.Type("First Name", "Ann", enter: true);
            h.Type("Last Name", "Lee");
            h.Screen.Toggle(h.Screen.Find("Female"));
            h.Screen.Pick(h.Screen.Find("Month"), "May");
            h.Screen.Pick(h.Screen.Find("Day"), "3");
            h.Type("Password", "Secret#123");
            h.Type("Confirm Password", "Secret#123");
            h.Tap("Next");
            // The second Next is pressed on a step with no e-mail filled in. The missing e-mail
            // must be reported, and no code sent.
            h.Tap("Next");
            Assert.Contains("Email is required.", h.Shown);
            Assert.Empty(h.Store.Otps);
            h.Type("Email", "ann@example.com");
            h.Tap("Next");
            EnterOtp(h);
            Assert.Contains("Vegan", h.Screen.Render());       // preferences
            h.Tap("Next");
            // The "None" check box is taken to be the element just before its "None" label. The
            // test uses it to check the box's state in the render.
            int none = h.Screen.Find("tap \"None\"") - 1;
            Assert.Contains($"[{none}] check box [x]", h.Screen.Render());
            // Ticking an allergen must untick "None", as the render of that same check box shows.
            h.Tap("Nuts");                                      // an allergen clears "None"
            Assert.Contains($"[{none}] check box [ ]", h.Screen.Render());
            h.Tap("I have read");
            h.Tap("Next");
            Assert.Contains("Hello Ann", h.Screen.Render());

            // Signing out and in again with the new password proves the account was stored on the
            // server.
            SignOut(h);
            h.SignIn("ann@example.com", "Secret#123");
            Assert.Contains("Hello Ann", h.Screen.Render());
        }

        [Theory]
        [InlineData("g-1", Harness.Email, "Tess", "Hello Tess")]                  // known by e-mail: linked, signed in
        [InlineData("g-2", "neo@example.com", "Neo", "entry \"First Name\": Neo")]  // unknown: sign-up prefilled
        public void GoogleSignIn(string id, string email, string givenName, string shown)
        {
            using var h = new Harness();
            // Queues the account that the phone's Google sign-in returns on the next tap.
            Host.Answers.Enqueue($"{{\"Id\":\"{id}\",\"Email\":\"{email}\",\"GivenName\":\"{givenName}\",\"FamilyName\":\"Lee\"}}");
            h.Tap("Google");
            Assert.Contains(shown, h.Screen.Render());
        }

        [Fact]
        public void GoogleSignIn_Offline_SaysLoadingFailed()
        {
            using var h = new Harness();
            // With the phone offline, the failure must appear as the loading toast and not as an
            // app error.
            h.Offline();
            Host.Answers.Enqueue("{\"Id\":\"g-1\",\"Email\":\"tester@example.com\",\"GivenName\":\"Tess\"}");
            h.Tap("Google");
            Assert.Contains("toast: Loading data failed.", h.Shown);
            Assert.DoesNotContain("app error", h.Shown);
        }

        [Fact]
        public void GoogleSignUp_RefusedForATakenEmail_TriedAgain_SendsEachPreferenceOnce()
        {
            using var h = new Harness();
            Host.Answers.Enqueue("{\"Id\":\"g-3\",\"Email\":\"neo@example.com\",\"GivenName\":\"Neo\",\"FamilyName\":\"Lee\"}");
            h.Tap("Google");
            h.Screen.Toggle(h.Screen.Find("Other"));
            h.Screen.Pick(h.Screen.Find("Month"), "May");
            h.Screen.Pick(h.Screen.Find("Day"), "3");
            h.Tap("Next");
            h.Type("Email", Harness.Email);
            h.Tap("Next");
            h.Tap("Next");
            h.Tap("I have read");
            h.Tap("Next");
            // The server refuses the sign-up because the e-mail already belongs to an account, and
            // the user presses Next again.
            Assert.Contains("already", h.Shown);
            h.Tap("Next");
            // Reads the sign-up view model straight from the current page to inspect what would be
            // sent.
            var mappings = ((Cyvolin.ViewModels.SignUpViewModel)h.Screen.CurrentPage.BindingContext).User.UserProductProfileMappings;
            Assert.NotEmpty(mappings);
            // Every preference mapping must have a distinct profile id. If the retry had added
            // three preferences a second time, the list would hold 6 entries but only 3 ids.
            Assert.Equal(mappings.Select(m => m.ProductProfileID).Distinct().Count(), mappings.Count);
        }

        [Fact]
        public void GoogleSignUp_WithoutPassword_SignsInAgainWithGoogle()
        {
            using var h = new Harness();
            const string account = "{\"Id\":\"g-3\",\"Email\":\"neo@example.com\",\"GivenName\":\"Neo\",\"FamilyName\":\"Lee\"}";
            Host.Answers.Enqueue(account);
            h.Tap("Google");
            h.Screen.Toggle(h.Screen.Find("Other"));
            h.Screen.Pick(h.Screen.Find("Month"), "May");
            h.Screen.Pick(h.Screen.Find("Day"), "3");
            h.Tap("Next");                                                // no password, no OTP
            h.Tap("Next");
            h.Tap("Next");
            h.Tap("I have read");
            h.Tap("Next");
            Assert.Contains("Hello Neo", h.Screen.Render());

            SignOut(h);
            // The second tap needs its own queued account. The same Google id must sign straight
            // in, without a password.
            Host.Answers.Enqueue(account);
            h.Tap("Google");
            Assert.Contains("Hello Neo", h.Screen.Render());
        }

        [Fact]
        public void SignOut_ClosesTheSession_AndShowsLogin()
        {
            using var h = new Harness();
            h.SignIn();
            SignOut(h);
            Assert.Contains("Continue as guest", h.Screen.Render());
            // After sign-out, the only session record must hold StatusID 2.
            Assert.Equal(2, Store.G<int>(h.Store.Sessions.Single(), "StatusID"));
        }

        [Fact]
        public void Push_RegisteredOnceAtLogin_RemovedAtSignOut_TapOpensNotification()
        {
            using var h = new Harness();
            h.SignIn();
            // Exactly one installation exists, and its tags are read as strings.
            var tags = h.Store.Installations.Values.Single()["tags"].AsArray().Select(t => t.ToString());
            Assert.Contains(TessGuid, tags);
            Assert.Contains(VeganGuid, tags);                             // her preference

            h.Store.Installations.Clear();
            // The store is emptied and the app restarted. Since the registration is kept on the
            // phone, none may be sent again.
            h.Restart();
            Assert.Empty(h.Store.Installations);                          // the stored registration holds: none again

            // Opening push notification 3 must show that notification's text.
            Assert.Contains("Book your seat for 16 January.", h.Screen.Push(3).Render());
            h.Screen.Back();
            // Going back must show a screen with a button labelled "4". On failure, the rendered
            // screen is given as the message.
            Assert.True(h.Screen.Find("button \"4\"") > 0, h.Screen.Render());

            SignOut(h);
            // Signing out must delete the push installation from the server.
            Assert.Empty(h.Store.Installations);
        }
    }
}
