/*
 * Turns a string into an upper-case hex string and back with TEA, and the same key string must be
 * passed in both directions. Each 8-byte block becomes 16 hex digits, 8 for each 32-bit half, so a
 * decryptable input always has a length that is a multiple of 16. Both directions build the key
 * the same way through GetKey.
 */
using System;
using System.Text;

namespace SOLRETOR.LicenseManager.Helpers
{
    /// <summary>
    /// Encrypts text with the Tiny Encryption Algorithm (TEA) and writes it as a hex string, and back.
    /// The key string's first 16 UTF-8 bytes (zero padded) form the 128-bit key; the UTF-8 text is
    /// zero padded to whole 8-byte blocks, and the padding is dropped again on decryption.
    /// </summary>
    public static class TeaCryptoHelper
    {
        /// <summary>
        /// TEA's round constant is added to sum once per round, so after 32 rounds decryption
        /// starts from DELTA times 32, wrapped to 32 bits.
        /// </summary>
        private const uint DELTA = 0x9E3779B9;
        private const int ROUNDS = 32;

        public static string EncryptStringToHexString(string plainText, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            // Rounds the length up to whole 8-byte blocks: 13 bytes become 16, 16 stay 16, and
            // empty text stays 0 bytes, which gives an empty hex string.
            Array.Resize(ref data, (data.Length + 7) / 8 * 8);
            uint[] k = GetKey(key);
            StringBuilder hex = new StringBuilder(data.Length * 2);

            for (int i = 0; i < data.Length; i += 8)
            {
                // The halves are read in machine byte order, and decryption writes them back with
                // BitConverter in the same order.
                uint v0 = BitConverter.ToUInt32(data, i), v1 = BitConverter.ToUInt32(data, i + 4), sum = 0;
                for (int r = 0; r < ROUNDS; r++)
                {
                    sum += DELTA;
                    v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
                    v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
                }
                hex.Append(v0.ToString("X8")).Append(v1.ToString("X8"));
            }

            return hex.ToString();
        }

        public static string DecryptHexStringToString(string hexText, string key)
        {
            // Null, empty or partial-block input throws ArgumentException; a non-hex digit makes
            // Convert.ToUInt32 throw FormatException.
            if (string.IsNullOrEmpty(hexText) || hexText.Length % 16 != 0)
                throw new ArgumentException("The encrypted text is not a whole number of hex blocks.", "hexText");

            uint[] k = GetKey(key);
            byte[] data = new byte[hexText.Length / 2];

            for (int i = 0; i < hexText.Length; i += 16)
            {
                uint v0 = Convert.ToUInt32(hexText.Substring(i, 8), 16), v1 = Convert.ToUInt32(hexText.Substring(i + 8, 8), 16);
                uint sum = unchecked(DELTA * ROUNDS);
                for (int r = 0; r < ROUNDS; r++)
                {
                    // Undoes the encryption rounds in reverse: v1 first, then v0, then sum steps
                    // back by DELTA.
                    v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
                    v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
                    sum -= DELTA;
                }
                BitConverter.GetBytes(v0).CopyTo(data, i / 2);
                BitConverter.GetBytes(v1).CopyTo(data, i / 2 + 4);
            }

            // Trimming removes the zero padding, and with it any NUL characters the original text
            // ended with.
            return Encoding.UTF8.GetString(data).TrimEnd('\0');
        }

        /// <summary>
        /// A null key counts as empty. Key bytes past the first 16 are ignored, which can split a
        /// multi-byte UTF-8 character.
        /// </summary>
        private static uint[] GetKey(string key)
        {
            byte[] keyBytes = new byte[16];
            byte[] source = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Array.Copy(source, keyBytes, Math.Min(source.Length, keyBytes.Length));

            uint[] k = new uint[4];
            for (int i = 0; i < 4; i++)
                k[i] = BitConverter.ToUInt32(keyBytes, i * 4);
            return k;
        }
    }
}
