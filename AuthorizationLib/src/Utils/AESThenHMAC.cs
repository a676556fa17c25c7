/*
 * Encrypts a UTF-8 string under a password and returns base64 text that is decrypted only after
 * its HMAC tag checks out. Encryption draws two salts and an IV from PasswordHash.RandomBytes,
 * derives a 32-byte AES key and a separate 32-byte HMAC key with PasswordHash.Pbkdf2, and appends
 * a tag computed over all bytes before it. Decryption reads the same fixed-size fields back by
 * offset and compares tags with PasswordHash.SlowEquals before it decrypts. Both methods rely on
 * the same constants, so changing one makes text already written unreadable.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AuthorizationLib.Utils
{
    /// <summary>
    /// Encrypts text with AES-256 (CBC) under a key derived from a password, then authenticates
    /// the result with HMAC-SHA256 under a second derived key. The base64 text holds
    /// cryptSalt | authSalt | IV | cipher text | tag.
    /// </summary>
    public static class AESThenHMAC
    {
        /// <summary>
        /// Field sizes of the layout. The header is 8+8+16 = 32 bytes and the tag 32, and PKCS7
        /// gives at least one 16-byte block, so even an empty message encrypts to 80 bytes (108
        /// base64 characters).
        /// </summary>
        private const int SaltBytes = 8;
        private const int KeyBytes = 32;
        private const int IvBytes = 16;
        private const int TagBytes = 32;
        /// <summary>
        /// Used for both derived keys, so each method runs PBKDF2 twice at this count.
        /// </summary>
        private const int Iterations = 10000;

        public static string SimpleEncryptWithPassword(string secretMessage, string password)
        {
            var cryptSalt = PasswordHash.RandomBytes(SaltBytes);
            // A second salt gives a MAC key independent of the encryption key, though both come
            // from the one password.
            var authSalt = PasswordHash.RandomBytes(SaltBytes);
            // A fresh IV per call makes the same message and password give different text each
            // time.
            var iv = PasswordHash.RandomBytes(IvBytes);
            byte[] cipherText;

            using (var aes = CreateAes(PasswordHash.Pbkdf2(password, cryptSalt, Iterations, KeyBytes), iv))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plainText = Encoding.UTF8.GetBytes(secretMessage);
                // PKCS7 always pads: a 5-byte message becomes one 16-byte block, and a 16-byte
                // message becomes two.
                cipherText = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);
            }

            using (var stream = new MemoryStream())
            {
                // This order fixes the offsets read back on decryption: cryptSalt at 0, authSalt
                // at 8, IV at 16, cipher text from 32.
                stream.Write(cryptSalt, 0, cryptSalt.Length);
                stream.Write(authSalt, 0, authSalt.Length);
                stream.Write(iv, 0, iv.Length);
                stream.Write(cipherText, 0, cipherText.Length);

                using (var hmac = new HMACSHA256(PasswordHash.Pbkdf2(password, authSalt, Iterations, KeyBytes)))
                {
                    // GetBuffer returns the stream's internal array, which can be longer than the
                    // data, so the length bounds the hash to the salts, IV and cipher text written
                    // so far.
                    var tag = hmac.ComputeHash(stream.GetBuffer(), 0, (int)stream.Length);
                    // The tag goes last, so it is always the final 32 bytes.
                    stream.Write(tag, 0, tag.Length);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Throws CryptographicException when the tag does not match: the text was changed, or was
        /// not encrypted with this password.
        /// </summary>
        public static string SimpleDecryptWithPassword(string encryptedMessage, string password)
        {
            // FromBase64String throws FormatException on text that is not base64.
            var message = Convert.FromBase64String(encryptedMessage);
            var headerBytes = SaltBytes + SaltBytes + IvBytes;

            var cryptSalt = new byte[SaltBytes];
            var authSalt = new byte[SaltBytes];
            var iv = new byte[IvBytes];
            var tag = new byte[TagBytes];
            Buffer.BlockCopy(message, 0, cryptSalt, 0, SaltBytes);
            Buffer.BlockCopy(message, SaltBytes, authSalt, 0, SaltBytes);
            Buffer.BlockCopy(message, SaltBytes + SaltBytes, iv, 0, IvBytes);
            // Reading the tag from the end means the cipher text needs no length field.
            Buffer.BlockCopy(message, message.Length - TagBytes, tag, 0, TagBytes);

            using (var hmac = new HMACSHA256(PasswordHash.Pbkdf2(password, authSalt, Iterations, KeyBytes)))
            {
                // The tag is checked before any decryption, so changed text or a wrong password is
                // rejected here and never reaches the decryptor.
                if (!PasswordHash.SlowEquals(tag, hmac.ComputeHash(message, 0, message.Length - TagBytes)))
                {
                    throw new CryptographicException("The encrypted text was changed or the password is wrong.");
                }
            }

            using (var aes = CreateAes(PasswordHash.Pbkdf2(password, cryptSalt, Iterations, KeyBytes), iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                // The cipher text lies between header and tag: in an 80-byte message that is 80 -
                // 32 - 32 = 16 bytes from offset 32.
                var plainText = decryptor.TransformFinalBlock(message, headerBytes, message.Length - headerBytes - TagBytes);
                return Encoding.UTF8.GetString(plainText);
            }
        }

        /// <summary>
        /// The caller owns the returned Aes and disposes it through its using block.
        /// </summary>
        private static Aes CreateAes(byte[] key, byte[] iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }
    }
}
