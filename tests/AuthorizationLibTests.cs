/*
 * Checks that text enciphered with AESThenHMAC under a password comes back only with that same
 * password, and not at all once a byte of it has changed, and that a PasswordHash hash accepts
 * only the password it was made from.
 */
using System;
using System.Security.Cryptography;
using AuthorizationLib.Utils;
using Xunit;

namespace Tests
{
    public class AuthorizationLibTests
    {
        [Fact]
        public void EncryptedTextDecryptsWithItsPasswordOnly()
        {
            var encrypted = AESThenHMAC.SimpleEncryptWithPassword("access db secret", "config key one");

            Assert.Equal("access db secret", AESThenHMAC.SimpleDecryptWithPassword(encrypted, "config key one"));
            Assert.Throws<CryptographicException>(() => AESThenHMAC.SimpleDecryptWithPassword(encrypted, "config key two"));
        }

        [Fact]
        public void ChangedEncryptedTextIsRefused()
        {
            var bytes = Convert.FromBase64String(AESThenHMAC.SimpleEncryptWithPassword("access db secret", "config key one"));
            // Flips the low bit of one byte of the decoded text, so decrypting must notice the
            // change and throw instead of returning altered plain text.
            bytes[40] ^= 1;

            Assert.Throws<CryptographicException>(() => AESThenHMAC.SimpleDecryptWithPassword(Convert.ToBase64String(bytes), "config key one"));
        }

        [Fact]
        public void PasswordHashValidatesItsPasswordOnly()
        {
            var hash = PasswordHash.CreateHash("Secret1!");

            Assert.True(PasswordHash.ValidatePassword("Secret1!", hash));
            Assert.False(PasswordHash.ValidatePassword("Secret2!", hash));
        }
    }
}
