/*
 * Holds analytics event-name constants for sign-up, login and logout; each value equals its
 * constant's name, and the number orders the steps within a flow.
 */
namespace JalteTo.Mobile.Core
{
    public static class CoreAnalyticsEventNames
    {
        // SignUp
        public const string SignUp_1_Profile = "SignUp_1_Profile";
        /// <summary>
        /// Sign-up has seven steps; Finalizing (6) comes before Finalized (7).
        /// </summary>
        public const string SignUp_2_Contact = "SignUp_2_Contact";
        public const string SignUp_3_Verification = "SignUp_3_Verification";
        public const string SignUp_4_Preferences = "SignUp_4_Preferences";
        public const string SignUp_5_Allergens = "SignUp_5_Allergens";
        public const string SignUp_6_Finalizing = "SignUp_6_Finalizing";
        public const string SignUp_7_Finalized = "SignUp_7_Finalized";

        // Authorization / Login
        public const string Login_1_Request = "Login_1_Request";
        /// <summary>
        /// After the request, login ends as either Completed or Failed; logout below follows the
        /// same pattern.
        /// </summary>
        public const string Login_2_Completed = "Login_2_Completed";
        public const string Login_3_Failed = "Login_3_Failed";

        // Authorization / Logout
        public const string Logout_1_Request = "Logout_1_Request";
        public const string Logout_2_Completed = "Logout_2_Completed";
        public const string Logout_3_Failed = "Logout_3_Failed";
    }
}
