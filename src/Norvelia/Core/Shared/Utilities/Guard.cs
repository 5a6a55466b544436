using System;
using System.Security.Cryptography;
using System.Text;

namespace Norvelia.Core.Shared.Utilities
{
    /// <summary>
    /// Deterministic, one-way name and key derivation for the local store (LocalData): the same
    /// input always gives the same output, across runs and machines, and the output cannot be
    /// turned back into the input. Built on SHA-256; each method uses its own prefix, so a file
    /// name never equals (or reveals) a key.
    /// </summary>
    public static class Guard
    {
        const int MinimumLength = 16;
        const int MaximumLength = 64;

        /// <summary>
        /// A file-system-safe name made of lowercase letters a-z, derived from s. length is the
        /// wanted size, kept between 16 and 64 characters so short inputs do not collide and long
        /// ones stay valid file names.
        /// </summary>
        public static string ObfuscateStringAlpha(string s, int length)
        {
            byte[] bytes = Derive("Norvelia.Guard.Name:", s, Clamp(length));
            StringBuilder sb = new StringBuilder(bytes.Length);
            foreach (byte b in bytes)
                sb.Append((char)('a' + (b % 26)));
            return sb.ToString();
        }

        /// <summary>
        /// A printable secret (letters, digits, '+', '/') derived from s, used as a key password.
        /// length is the wanted size, kept between 16 and 64 characters.
        /// </summary>
        public static string ObfuscateString(string s, int length)
        {
            int size = Clamp(length);
            string text = Convert.ToBase64String(Derive("Norvelia.Guard.Key:", s, size));
            return text.Substring(0, size);
        }

        static int Clamp(int length)
        {
            return Math.Min(MaximumLength, Math.Max(MinimumLength, length));
        }

        /// <summary>
        /// count bytes of SHA-256(prefix + block number + s), block after block.
        /// </summary>
        static byte[] Derive(string prefix, string s, int count)
        {
            byte[] result = new byte[count];
            int filled = 0;
            for (int block = 0; filled < count; block++)
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(prefix + block + ":" + (s ?? string.Empty)));
                int n = Math.Min(hash.Length, count - filled);
                Array.Copy(hash, 0, result, filled, n);
                filled += n;
            }
            return result;
        }
    }
}
