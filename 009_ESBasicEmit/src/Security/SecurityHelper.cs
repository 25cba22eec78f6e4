using System.Security.Cryptography;
using System.Text;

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
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
