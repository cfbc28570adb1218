/*
 * Checks that a ValidatableObject with one IsNotNullOrEmptyRule gives the same verdict from
 * Validate and IsValid. It also checks that Errors holds the rule's message only when the value is
 * null.
 */
using JalteTo.Mobile.Core.Validations;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class ValidationTests
    {
        [Theory]
        [InlineData(null, false)]
        [InlineData("user@example.com", true)]
        public void NotNullOrEmptyRuleDecidesValidity(string value, bool valid)
        {
            var field = new ValidatableObject<string> { Value = value };
            field.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Username is required." });

            Assert.Equal(valid, field.Validate());
            Assert.Equal(valid, field.IsValid);
            Assert.Equal(valid ? new string[0] : new[] { "Username is required." }, field.Errors);
        }
    }
}
