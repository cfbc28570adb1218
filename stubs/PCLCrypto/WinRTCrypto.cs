// Stands in for PCLCrypto (not served by NuGet): the WinRT-style crypto API the Core calls,
// handed on to System.Security.Cryptography (HMAC-SHA1, RSA PKCS#1, random bytes).
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
    /// <summary>
    /// Each enum holds only the one algorithm or format this stub serves, where PCLCrypto's enums
    /// list many; OpenAlgorithm returns the same Providers object whatever value it is given.
    /// </summary>
    public enum AsymmetricAlgorithm { RsaPkcs1 }

    public enum HashAlgorithm { Sha1 }

    public enum MacAlgorithm { HmacSha1 }

    public enum CryptographicPublicKeyBlobType { X509SubjectPublicKeyInfo }

    /// <summary>
    /// Keys here expose no members, unlike PCLCrypto's ICryptographicKey, which reports its key
    /// size and can export itself.
    /// </summary>
    public interface ICryptographicKey { }

    public interface IAsymmetricKeyAlgorithmProvider
    {
        ICryptographicKey ImportPublicKey(byte[] keyBlob, CryptographicPublicKeyBlobType blobType);
    }

    public interface IAsymmetricKeyAlgorithmProviderFactory
    {
        IAsymmetricKeyAlgorithmProvider OpenAlgorithm(AsymmetricAlgorithm algorithm);
    }

    /// <summary>
    /// This hash provider has no members, unlike PCLCrypto's, which can hash data and create
    /// incremental hashes.
    /// </summary>
    public interface IHashAlgorithmProvider { }

    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    public interface IMacAlgorithmProvider
    {
        ICryptographicKey CreateKey(byte[] keyMaterial);
    }

    public interface IMacAlgorithmProviderFactory
    {
        IMacAlgorithmProvider OpenAlgorithm(MacAlgorithm algorithm);
    }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
        byte[] Sign(ICryptographicKey key, byte[] data);
    }

    public interface ICryptographicBuffer
    {
        byte[] ConvertStringToBinary(string value, Encoding encoding);
        string EncodeToBase64String(byte[] buffer);
        byte[] GenerateRandom(int length);
    }

    public static class WinRTCrypto
    {
        public static IAsymmetricKeyAlgorithmProviderFactory AsymmetricKeyAlgorithmProvider { get; } = new Providers();
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new Providers();
        public static IMacAlgorithmProviderFactory MacAlgorithmProvider { get; } = new Providers();
        public static ICryptographicEngine CryptographicEngine { get; } = new Engine();
        public static ICryptographicBuffer CryptographicBuffer { get; } = new Buffer();
    }

    class HmacSha1Key : ICryptographicKey
    {
        public byte[] KeyMaterial;
    }

    class RsaPublicKey : ICryptographicKey
    {
        public RSAParameters Parameters;
    }

    class Providers : IAsymmetricKeyAlgorithmProviderFactory, IAsymmetricKeyAlgorithmProvider,
        IHashAlgorithmProviderFactory, IHashAlgorithmProvider, IMacAlgorithmProviderFactory, IMacAlgorithmProvider
    {
        public IAsymmetricKeyAlgorithmProvider OpenAlgorithm(AsymmetricAlgorithm algorithm) => this;
        public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm) => this;
        public IMacAlgorithmProvider OpenAlgorithm(MacAlgorithm algorithm) => this;

        public ICryptographicKey CreateKey(byte[] keyMaterial) => new HmacSha1Key { KeyMaterial = (byte[])keyMaterial.Clone() };

        /// <summary>
        /// Reads a DER SubjectPublicKeyInfo: SEQUENCE { SEQUENCE algorithm, BIT STRING { SEQUENCE { INTEGER modulus, INTEGER exponent } } }.
        /// </summary>
        public ICryptographicKey ImportPublicKey(byte[] keyBlob, CryptographicPublicKeyBlobType blobType)
        {
            var pos = 0;
            Enter(keyBlob, ref pos, 0x30);
            Skip(keyBlob, ref pos, 0x30);
            Enter(keyBlob, ref pos, 0x03);
            pos++; // unused-bits byte of the BIT STRING
            Enter(keyBlob, ref pos, 0x30);
            var modulus = ReadInteger(keyBlob, ref pos);
            var exponent = ReadInteger(keyBlob, ref pos);
            return new RsaPublicKey { Parameters = new RSAParameters { Modulus = modulus, Exponent = exponent } };
        }

        static int Enter(byte[] der, ref int pos, byte tag)
        {
            if (pos >= der.Length || der[pos] != tag)
                throw new CryptographicException("The key is not a DER SubjectPublicKeyInfo.");
            pos++;
            int length = der[pos++];
            if (length > 0x80)
            {
                var count = length - 0x80;
                length = 0;
                for (var i = 0; i < count; i++)
                    length = (length << 8) | der[pos++];
            }
            if (pos + length > der.Length)
                throw new CryptographicException("The key is not a DER SubjectPublicKeyInfo.");
            return length;
        }

        static void Skip(byte[] der, ref int pos, byte tag)
        {
            var length = Enter(der, ref pos, tag);
            pos += length;
        }

        static byte[] ReadInteger(byte[] der, ref int pos)
        {
            var length = Enter(der, ref pos, 0x02);
            var start = pos;
            pos += length;
            while (length > 1 && der[start] == 0)
            {
                start++;
                length--;
            }
            var value = new byte[length];
            Array.Copy(der, start, value, 0, length);
            return value;
        }
    }

    class Engine : ICryptographicEngine
    {
        public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(((RsaPublicKey)key).Parameters);
                return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        /// <summary>Decrypting needs the private key; with only a public key RSA throws.</summary>
        public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(((RsaPublicKey)key).Parameters);
                return rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        public byte[] Sign(ICryptographicKey key, byte[] data)
        {
            using (var hmac = new HMACSHA1(((HmacSha1Key)key).KeyMaterial))
                return hmac.ComputeHash(data);
        }
    }

    class Buffer : ICryptographicBuffer
    {
        public byte[] ConvertStringToBinary(string value, Encoding encoding) => encoding.GetBytes(value);

        public string EncodeToBase64String(byte[] buffer) => Convert.ToBase64String(buffer);

        public byte[] GenerateRandom(int length)
        {
            var bytes = new byte[length];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }
    }
}
