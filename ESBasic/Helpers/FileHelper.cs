/*
 * Wraps System.IO to read a whole file as bytes, or to write text or bytes over any existing file.
 * Both writers call EnsureDirectory first, so a missing parent folder is created before the write.
 */
using System.IO;
using System.Text;

namespace ESBasic.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// 读取文件的全部内容。
        /// </summary>
        public static byte[] ReadFileReturnBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// 生成文本文件（UTF-8），已存在则覆盖；所在目录不存在时先创建。
        /// </summary>
        public static void GenerateFile(string filePath, string text)
        {
            FileHelper.EnsureDirectory(filePath);
            // Encoding.UTF8 makes the written file start with a UTF-8 byte order mark.
            File.WriteAllText(filePath, text, Encoding.UTF8);
        }

        /// <summary>
        /// 将字节写入文件，已存在则覆盖；所在目录不存在时先创建。
        /// </summary>
        public static void WriteBuffToFile(byte[] buff, string filePath)
        {
            FileHelper.EnsureDirectory(filePath);
            File.WriteAllBytes(filePath, buff);
        }

        private static void EnsureDirectory(string filePath)
        {
            string dir = Path.GetDirectoryName(filePath);
            // A bare file name such as "a.txt" gives an empty directory, which means the current
            // one, so nothing is created.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
