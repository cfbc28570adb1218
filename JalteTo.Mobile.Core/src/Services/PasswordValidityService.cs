using System.Collections.Generic;
using System.Linq;
using JalteTo.Mobile.Core.Resources;

namespace JalteTo.Mobile.Core.Services
{
    /// <summary>
    /// Checks a new password against the password rules. Every broken rule adds its message, so
    /// all of them can be shown together.
    /// </summary>
    public class PasswordValidityService
    {
        public const int MinimumLength = 8;
        public const int MinimumDigit = 1;
        public const int MinimumLower = 1;
        public const int MinimumUpper = 1;
        public const int MinimumSpecial = 1;

        /// <summary>
        /// Appends to the caller's list rather than replacing it, and returns true only when this
        /// call added no message; a null list is replaced by a new one, which the ref hands back.
        /// </summary>
        public bool Validate(string password, ref List<string> errors)
        {
            if (errors == null)
                errors = new List<string>();
            var errorCount = errors.Count;
            // A null password counts as empty, so it fails every rule except the one on spaces.
            password = password ?? string.Empty;

            if (password.Length < MinimumLength)
                errors.Add(string.Format(AppResources.PASS_MinimumLength, MinimumLength));
            if (password.Count(char.IsDigit) < MinimumDigit)
                errors.Add(string.Format(AppResources.PASS_MinimumDigit, MinimumDigit));
            if (password.Count(char.IsLower) < MinimumLower)
                errors.Add(string.Format(AppResources.PASS_MinimumLower, MinimumLower));
            if (password.Count(char.IsUpper) < MinimumUpper)
                errors.Add(string.Format(AppResources.PASS_MinimumUpper, MinimumUpper));
            // Special means neither letter, digit nor whitespace, so "Abcdef1!" passes and a space
            // never counts as special.
            if (password.Count(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)) < MinimumSpecial)
                errors.Add(string.Format(AppResources.PASS_MinimumSpecial, MinimumSpecial));
            if (password.Any(char.IsWhiteSpace))
                errors.Add(AppResources.PASS_Spaces);

            return errors.Count == errorCount;
        }
    }
}
