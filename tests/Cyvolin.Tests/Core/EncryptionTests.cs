using JalteTo.Mobile.Core.Helpers;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class EncryptionTests
    {
        // Expected values from Python: base64(hmac.new(key.upper(), input, sha1).digest()).
        [Theory]
        [InlineData("P@ssw0rd", "secret-key", "Xkq4QwTk0WWK1Z0cG+y+oBfFY4o=")]
        public void GenerateHashIsHmacSha1Base64UnderTheUpperCasedKey(string input, string key, string expected)
        {
            Assert.Equal(expected, Encryption.GenerateHash(input, key));
        }
    }
}
