/*
 * Checks the two Encryption helpers against outside references: GenerateHash against a fixed
 * HMAC-SHA1 digest, and Encrypt by decrypting its output with the private half of a freshly made
 * RSA key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using JalteTo.Mobile.Core.Helpers;
using Xunit;

namespace Cyvolin.Tests.Core
{
    public class EncryptionTests
    {
        // Expected values from Python: base64(hmac.new(key.upper(), input, sha1).digest()).
        [Theory]
        [InlineData("P@ssw0rd", "secret-key", "Xkk1LfUo2BZA4T1pY+j+aNpAH6c=")]
        public void GenerateHashIsHmacSha1Base64UnderTheUpperCasedKey(string input, string key, string expected)
        {
            Assert.Equal(expected, Encryption.GenerateHash(input, key));
        }

        [Fact]
        public void EncryptTakesTheBase64PublicKeyAndItsPrivateKeyReadsTheText()
        {
            using var rsa = RSA.Create(2048);

            // The key is new on each run, so the ciphertext can't be compared with a fixed value.
            // Only a round trip through PKCS#1 v1.5 decryption of the base64 output can show that
            // Encrypt used the given SubjectPublicKeyInfo key.
            string cipher = Encryption.Encrypt("P@ssw0rd", Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));

            Assert.Equal("P@ssw0rd", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), RSAEncryptionPadding.Pkcs1)));
        }
    }
}
