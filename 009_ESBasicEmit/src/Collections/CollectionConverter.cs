// Part of the ESBasic base library used by the DataRabbit parts.
using System.Collections.Generic;

namespace ESBasic.Collections
{
    public static class CollectionConverter
    {
        /// <summary>
        /// 将集合中的所有元素复制到一个新的列表中（元素本身不复制）。A null source gives an empty list.
        /// </summary>
        public static IList<T> CopyAllToList<T>(IEnumerable<T> source)
        {
            if (source == null)
            {
                return new List<T>();
            }
            return new List<T>(source);
        }
    }
}
