using System;
using System.Text;
using JalteTo.Mobile.Core.Exceptions;
using PCLCrypto;
using static PCLCrypto.WinRTCrypto;

namespace JalteTo.Mobile.Core.Helpers
{
    public static class Encryption
    {
        /// <summary>
        /// Encrypts with the RSA public key given in keyString (Base64 of its DER SubjectPublicKeyInfo),
        /// using PKCS#1 padding, and returns the ciphertext as Base64. Failures are logged and then rethrown.
        /// </summary>
        public static string Encrypt(string textToEncrypt, string keyString)
        {
            try
            {
                var rsa = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.AsymmetricAlgorithm.RsaPkcs1);
                // The key string is the Base64 of an X.509 SubjectPublicKeyInfo blob (DER), as in a
                // PEM body.
                var key = Convert.FromBase64String(keyString);
                var publicKey = rsa.ImportPublicKey(key, CryptographicPublicKeyBlobType.X509SubjectPublicKeyInfo);

                var textBytes = Encoding.UTF8.GetBytes(textToEncrypt);
                var encryptedValue = CryptographicEngine.Encrypt(publicKey, textBytes);

                var result = Convert.ToBase64String(encryptedValue);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs RSA decryption with the imported public key on Base64 input, and reads the result
        /// as UTF-8 text.
        /// </summary>
        public static string Decrypt(string encryptedString, string keyString)
        {
            try
            {
                var rsa = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(PCLCrypto.AsymmetricAlgorithm.RsaPkcs1);
                var hashAlgoProvider = HashAlgorithmProvider.OpenAlgorithm(PCLCrypto.HashAlgorithm.Sha1);

                var key = Convert.FromBase64String(keyString);
                var publicKey = rsa.ImportPublicKey(key, CryptographicPublicKeyBlobType.X509SubjectPublicKeyInfo);

                // A non-Base64 input throws FormatException here, which is logged and rethrown.
                var encryptedString64 = Convert.FromBase64String(encryptedString);
                var decryptedValue = CryptographicEngine.Decrypt(publicKey, encryptedString64, null);

                var result = Encoding.UTF8.GetString(decryptedValue, 0, decryptedValue.Length);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the Base64 HMAC-SHA1 of the UTF-8 input under the key upper-cased in the invariant
        /// culture. Both sides must upper-case the key the same way, or their signatures will differ.
        /// </summary>
        public static string GenerateHash(string input, string key) 
        {
            try
            {
                // Part 1 - Uppercase key
                key = key.ToUpperInvariant();

                // Part 2 - Create HMAC key instance
                var algorithm = MacAlgorithmProvider.OpenAlgorithm(PCLCrypto.MacAlgorithm.HmacSha1);
                var sharedKeyBuffer = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(key, Encoding.UTF8);
                var hmacKey = algorithm.CreateKey(sharedKeyBuffer);

                // Part 3 - Convert input string to bytes
                var inputBytes = PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(input, Encoding.UTF8);

                // Part 4 - Convert bytes to hash
                var signatureBuffer = PCLCrypto.WinRTCrypto.CryptographicEngine.Sign(hmacKey, inputBytes);

                // Part 5 - Convert bytes to base64 string
                var result = PCLCrypto.WinRTCrypto.CryptographicBuffer.EncodeToBase64String(signatureBuffer);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
