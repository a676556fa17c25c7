/*
 * Turns strings into hex text and back with Blowfish in CBC mode, under a key made from the
 * constructor's string. EncipherToHexString draws an 8-byte IV, runs Process forward, puts the IV
 * before the cipher text and writes upper-case hex. DecipherFromHexString decodes the hex, checks
 * that it holds whole blocks including the IV, then runs Process backwards over the rest with that
 * IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace ClientServicesConfigLib
{
    /// <summary>
    /// Enciphers the config file's secret fields with Blowfish (BouncyCastle's engine) under the
    /// given key: CBC with a random IV that leads the cipher text, PKCS7 padding, UTF-8 text,
    /// written as a hex string.
    /// </summary>
    public class Blowfish
    {
        /// <summary>
        /// Blowfish's block size; it sets the IV length and the unit for the length check on
        /// deciphering.
        /// </summary>
        private const int BlockSize = 8;
        private readonly byte[] _key;

        public Blowfish(string key)
        {
            // Key length limits come from BlowfishEngine when Process initialises the cipher.
            _key = Encoding.UTF8.GetBytes(key);
        }

        public string EncipherToHexString(string plainText)
        {
            var iv = new byte[BlockSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(iv);
            }
            // A 3-byte text pads to one 8-byte block, so with its IV the result is 16 bytes, or 32
            // hex characters.
            var cipherText = Process(true, iv, Encoding.UTF8.GetBytes(plainText), 0);
            var result = new byte[BlockSize + cipherText.Length];
            Buffer.BlockCopy(iv, 0, result, 0, BlockSize);
            Buffer.BlockCopy(cipherText, 0, result, BlockSize, cipherText.Length);
            return ToHex(result);
        }

        public string DecipherFromHexString(string hexText)
        {
            var data = FromHex(hexText);
            // Needs the IV plus at least one block, in whole blocks: 32 hex characters is the
            // minimum, and 24 (12 bytes) is rejected.
            if (data.Length < 2 * BlockSize || data.Length % BlockSize != 0)
            {
                throw new FormatException("Not an enciphered text.");
            }
            var iv = new byte[BlockSize];
            Buffer.BlockCopy(data, 0, iv, 0, BlockSize);
            // Offset BlockSize skips the IV. With a wrong key, DoFinal can throw when the padding
            // read back is not valid.
            return Encoding.UTF8.GetString(Process(false, iv, data, BlockSize));
        }

        private byte[] Process(bool encipher, byte[] iv, byte[] input, int offset)
        {
            // A new cipher per call means no state carries between calls.
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
            cipher.Init(encipher, new ParametersWithIV(new KeyParameter(_key), iv));
            return cipher.DoFinal(input, offset, input.Length - offset);
        }

        private static string ToHex(byte[] data)
        {
            var hex = new StringBuilder(data.Length * 2);
            foreach (var b in data)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        private static byte[] FromHex(string hex)
        {
            // An odd length cannot be split into pairs; a non-hex pair makes Convert.ToByte throw
            // FormatException.
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Not a hex string.");
            }
            var data = new byte[hex.Length / 2];
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }
}
