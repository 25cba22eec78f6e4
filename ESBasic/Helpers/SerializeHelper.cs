using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ESBasic.Helpers
{
    public static class SerializeHelper
    {
        /// <summary>
        /// 用 BinaryFormatter 将对象序列化为字节数组。The object's type must be [Serializable].
        /// </summary>
        public static byte[] SerializeObject(object obj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 将 buff 中从 offset 开始的 count 个字节用 BinaryFormatter 反序列化为对象。
        /// </summary>
        public static object DeserializeBytes(byte[] buff, int offset, int count)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream(buff, offset, count))
            {
                return formatter.Deserialize(stream);
            }
        }
    }
}
