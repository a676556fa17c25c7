using System;
using System.Security.Cryptography;
using System.Text;

namespace SbrConnectUtilsLib
{
    /// <summary>
    /// Keeps the Access ATO Gateway token encrypted in the common database, and hashes the id
    /// the onboarding sends. The token is enciphered with AES-256 (CBC, a random IV) and sealed
    /// with HMAC-SHA256, under keys drawn from a key built into the library, so any machine that
    /// shares the common database can read it back. The stored text is base64 of IV, cipher
    /// text and seal. An empty text stands for "no token" both ways.
    /// </summary>
    public static class AagCrypt
    {
        private const string HardCodedKey = "Galnomex.AccessAtoGateway.Token";
        private static readonly byte[] KeySalt = Encoding.UTF8.GetBytes("SbrConnectUtilsLib.AagCrypt");
        private const int IvLength = 16;
        private const int SealLength = 32;

        public static string EncryptAndBase64(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }

            GetKeys(out var cipherKey, out var sealKey);
            using (var aes = Aes.Create())
            {
                aes.Key = cipherKey;
                aes.GenerateIV();
                byte[] cipherText;
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plainBytes = Encoding.UTF8.GetBytes(plainText);
                    cipherText = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                }

                var result = new byte[IvLength + cipherText.Length + SealLength];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
                Buffer.BlockCopy(cipherText, 0, result, IvLength, cipherText.Length);
                var seal = Seal(sealKey, result, IvLength + cipherText.Length);
                Buffer.BlockCopy(seal, 0, result, IvLength + cipherText.Length, SealLength);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Throws FormatException when the text is not base64, and CryptographicException when it
        /// was not encrypted by EncryptAndBase64 (too short, or the seal does not match).
        /// </summary>
        public static string Base64AndDecrypt(string base64Text)
        {
            if (string.IsNullOrEmpty(base64Text))
            {
                return "";
            }

            var data = Convert.FromBase64String(base64Text);
            var cipherLength = data.Length - IvLength - SealLength;
            if (cipherLength < IvLength || cipherLength % IvLength != 0)
            {
                throw new CryptographicException("The text was not encrypted by AagCrypt.");
            }

            GetKeys(out var cipherKey, out var sealKey);
            var seal = Seal(sealKey, data, IvLength + cipherLength);
            var difference = 0;
            for (var i = 0; i < SealLength; i++)
            {
                difference |= seal[i] ^ data[IvLength + cipherLength + i];
            }
            if (difference != 0)
            {
                throw new CryptographicException("The text was not encrypted by AagCrypt.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = cipherKey;
                var iv = new byte[IvLength];
                Buffer.BlockCopy(data, 0, iv, 0, IvLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, IvLength, cipherLength));
                }
            }
        }

        /// <summary>
        /// SHA-256 of the UTF-8 text, as lower-case hex (64 characters).
        /// </summary>
        public static string HashAndHex(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        private static void GetKeys(out byte[] cipherKey, out byte[] sealKey)
        {
            using (var derive = new Rfc2898DeriveBytes(HardCodedKey, KeySalt, 10000))
            {
                cipherKey = derive.GetBytes(32);
                sealKey = derive.GetBytes(32);
            }
        }

        private static byte[] Seal(byte[] sealKey, byte[] data, int length)
        {
            using (var hmac = new HMACSHA256(sealKey))
            {
                return hmac.ComputeHash(data, 0, length);
            }
        }
    }
}
