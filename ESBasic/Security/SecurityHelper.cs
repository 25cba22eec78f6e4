/*
 * Hashes strings in two ways: MD5String gives an unsalted hex digest, and SaltedHash packs a fresh
 * random salt and a PBKDF2 digest into one Base64 string. CheckSaltedHash verifies a source
 * against either form. The private SaltedHash overload is the shared step, so the public overload
 * and CheckSaltedHash depend on the same layout of an 8-byte salt followed by a 16-byte hash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ESBasic.Security
{
    public static class SecurityHelper
    {
        /// <summary>
        /// 字符串（UTF-8 编码）的 MD5 值，32 个小写十六进制字符。
        /// </summary>
        public static string MD5String(string source)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
            }

            StringBuilder builder = new StringBuilder(32);
            foreach (byte b in hash)
            {
                // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5 gives 32
                // characters.
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 字符串（UTF-8 编码）的加盐慢哈希：8 字节随机盐加上 PBKDF2（HMAC-SHA256，100000 次）的
        /// 16 字节结果，Base64 编码为 32 个字符。
        /// </summary>
        public static string SaltedHash(string source)
        {
            byte[] salt = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return SaltedHash(source, salt);
        }

        private static string SaltedHash(string source, byte[] salt)
        {
            // Bytes 0-7 hold the salt and bytes 8-23 the PBKDF2 output; 24 is a multiple of 3, so
            // Base64 gives exactly 32 characters with no padding.
            byte[] saltAndHash = new byte[24];
            salt.CopyTo(saltAndHash, 0);
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(source), salt, 100000, HashAlgorithmName.SHA256))
            {
                pbkdf2.GetBytes(16).CopyTo(saltAndHash, 8);
            }
            return Convert.ToBase64String(saltAndHash);
        }

        /// <summary>
        /// source 与 hash 是否相符：hash 为 SaltedHash 的结果时用其中的盐重算后比较；为 32 个小写
        /// 十六进制字符（未加盐的 MD5 值）时与 source 直接比较。
        /// </summary>
        public static bool CheckSaltedHash(string source, string hash)
        {
            // This shape is tested first, so any hash made of 32 lowercase hex characters takes
            // the plain comparison.
            if (Regex.IsMatch(hash, "^[0-9a-f]{32}$"))
            {
                return hash == source;
            }
            byte[] salt = new byte[8];
            // The first 8 decoded bytes are the salt; text that is not Base64 throws
            // FormatException. The recomputed string must equal hash exactly.
            Array.Copy(Convert.FromBase64String(hash), salt, 8);
            return SaltedHash(source, salt) == hash;
        }
    }
}
