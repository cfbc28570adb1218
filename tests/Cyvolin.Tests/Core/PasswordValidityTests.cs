/*
 * Feeds PasswordValidityService passwords that each break one rule, and checks the exact messages
 * it collects in order. It also checks that Validate returns true only when no message was added.
 */
using System.Collections.Generic;
using JalteTo.Mobile.Core.Services;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class PasswordValidityTests
    {
        /// <summary>
        /// Apart from the valid first case, each password breaks exactly one rule, so it expects
        /// exactly one message.
        /// </summary>
        [Theory]
        [InlineData("Abcdef1!", new string[0])]
        [InlineData("Ab1!", new[] { "The password must be at least 8 characters long." })]
        [InlineData("abcdefg1!", new[] { "The password must contain at least 1 uppercase letter(s)." })]
        [InlineData("ABCDEFG1!", new[] { "The password must contain at least 1 lowercase letter(s)." })]
        [InlineData("Abcdefgh!", new[] { "The password must contain at least 1 digit(s)." })]
        [InlineData("Abcdefg12", new[] { "The password must contain at least 1 special character(s)." })]
        [InlineData("Abc def1!", new[] { "The password must not contain spaces." })]
        public void EachBrokenRuleAddsItsMessage(string password, string[] expected)
        {
            var errors = new List<string>();

            var valid = new PasswordValidityService().Validate(password, ref errors);

            Assert.Equal(expected.Length == 0, valid);
            Assert.Equal(expected, errors);
        }

        [Fact]
        public void EmptyPasswordBreaksEveryRuleButSpaces()
        {
            var errors = new List<string>();

            // A null password yields five messages: length, uppercase, lowercase, digit and
            // special character. With no text, the spaces rule has nothing to find.
            Assert.False(new PasswordValidityService().Validate(null, ref errors));
            Assert.Equal(5, errors.Count);
        }
    }
}
