using System;
using System.Security.Cryptography;

namespace AuthorizationLib.Utils
{
    /// <summary>
    /// Salted PBKDF2 password hashes, stored as "iterations:salt:hash" (salt and hash in base64).
    /// </summary>
    public static class PasswordHash
    {
        private const int SaltBytes = 24;
        private const int HashBytes = 32;
        private const int Iterations = 10000;

        public static string CreateHash(string password)
        {
            var salt = RandomBytes(SaltBytes);
            var hash = Pbkdf2(password, salt, Iterations, HashBytes);
            return Iterations + ":" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// True when the password gives the stored hash again, with the stored salt and iterations.
        /// </summary>
        public static bool ValidatePassword(string password, string correctHash)
        {
            var parts = correctHash.Split(':');
            var iterations = int.Parse(parts[0]);
            var salt = Convert.FromBase64String(parts[1]);
            var hash = Convert.FromBase64String(parts[2]);
            return SlowEquals(hash, Pbkdf2(password, salt, iterations, hash.Length));
        }

        internal static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(outputBytes);
            }
        }

        internal static byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// Compares every byte whatever the first difference, so the time taken tells nothing of
        /// where the arrays differ.
        /// </summary>
        internal static bool SlowEquals(byte[] a, byte[] b)
        {
            var difference = (uint)a.Length ^ (uint)b.Length;
            for (var i = 0; i < a.Length && i < b.Length; i++)
            {
                difference |= (uint)(a[i] ^ b[i]);
            }
            return difference == 0;
        }
    }
}
