/*
 * Copies any sequence into a new List, so later changes to the source do not affect the result;
 * the elements themselves are shared, not cloned.
 */
using System.Collections.Generic;

namespace ESBasic.Collections
{
    public static class CollectionConverter
    {
        /// <summary>
        /// 将集合中的所有元素复制到一个新的列表中（元素本身不复制）。
        /// </summary>
        public static IList<T> CopyAllToList<T>(IEnumerable<T> source)
        {
            return new List<T>(source);
        }
    }
}
