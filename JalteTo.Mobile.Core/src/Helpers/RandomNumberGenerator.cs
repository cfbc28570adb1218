/*
 * Builds an identifier from cryptographically random bytes, hex-encoded as two lowercase
 * characters per byte, so the default 64 bytes give a 128-character string.
 */
using PCLCrypto;

namespace JalteTo.Mobile.Core.Helpers
{
    public static class RandomNumberGenerator
    {
        public static string CreateUniqueId(int length = 64)
        {
            byte[] buff = WinRTCrypto.CryptographicBuffer.GenerateRandom(length);
            return ByteArrayToString(buff);
        }

        private static string ByteArrayToString(byte[] array)
        {
            var sb = new System.Text.StringBuilder(array.Length * 2);
            foreach (byte b in array)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }
    }
}
