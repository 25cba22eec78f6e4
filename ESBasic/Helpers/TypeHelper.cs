/*
 * Classifies CLR types for mapping them to database columns and for writing C# source. It gives a
 * simple name without namespace or generic arity, tests whether a type is numeric or a simple
 * column type, tells whether its column needs a length, and gives the C# text that initialises a
 * field of the type. Every test compares exact Type objects, so a Nullable<T> such as int? is not
 * treated like T.
 */
using System;

namespace ESBasic.Helpers
{
    public static class TypeHelper
    {
        /// <summary>
        /// 类的简单名称：不含命名空间，泛型类型不含 `n 后缀。例如 List&lt;int&gt; 得到 "List"。
        /// </summary>
        public static string GetClassSimpleName(Type t)
        {
            string name = t.Name;
            int index = name.IndexOf('`');
            // index > 0 suffices because a type name never starts with a backtick; a non-generic
            // name has none and is returned whole.
            if (index > 0)
            {
                name = name.Substring(0, index);
            }
            return name;
        }

        /// <summary>
        /// 是否为数值类型（整数、浮点数与 decimal）。bool、char 与枚举不是数值类型。
        /// </summary>
        public static bool IsNumbericType(Type t)
        {
            return t == typeof(byte) || t == typeof(sbyte) ||
                   t == typeof(short) || t == typeof(ushort) ||
                   t == typeof(int) || t == typeof(uint) ||
                   t == typeof(long) || t == typeof(ulong) ||
                   t == typeof(float) || t == typeof(double) ||
                   t == typeof(decimal);
        }

        /// <summary>
        /// 是否为可直接映射到数据库列的简单类型：基元类型、string、decimal、DateTime、枚举与 byte[]。
        /// </summary>
        public static bool IsSimpleType(Type t)
        {
            // IsPrimitive also covers bool, char, IntPtr and UIntPtr, while Guid, TimeSpan and
            // nullable types are not simple.
            return t.IsPrimitive || t.IsEnum ||
                   t == typeof(string) || t == typeof(decimal) ||
                   t == typeof(DateTime) || t == typeof(byte[]);
        }

        /// <summary>
        /// 该类型对应的数据库列是否无需指定长度。只有 string 与 byte[] 列需要长度；
        /// 其它类型（数值、bool、DateTime 等）长度固定。
        /// </summary>
        public static bool IsFixLength(Type t)
        {
            // Any type other than these two gives true, including classes and arrays such as
            // int[].
            return t != typeof(string) && t != typeof(byte[]);
        }

        /// <summary>
        /// 生成代码中字段初始值的 C# 文本，例如 "0"、"\"\""、"false"、"DateTime.Now"、"null"。
        /// 生成的文件含有 "using System;"，因此 System 命名空间中的类型可不写命名空间。
        /// </summary>
        public static string GetDefaultValueString(Type t)
        {
            if (t == typeof(string))
            {
                return "\"\"";
            }
            if (t == typeof(bool))
            {
                return "false";
            }
            if (t == typeof(DateTime))
            {
                return "DateTime.Now";
            }
            // Enums are not numeric here, so they fall through to the default(...) text below.
            if (IsNumbericType(t))
            {
                // The literal 0 converts implicitly to every numeric type.
                return "0";
            }
            if (t == typeof(char))
            {
                return "'\\0'";
            }
            if (t == typeof(Guid))
            {
                return "Guid.Empty";
            }
            if (t == typeof(TimeSpan))
            {
                return "TimeSpan.Zero";
            }
            if (t.IsValueType)
            {
                // FullName writes nested types with '+', which C# source does not accept:
                // My.Outer+Inner becomes default(My.Outer.Inner).
                return "default(" + t.FullName.Replace('+', '.') + ")";
            }
            return "null";
        }
    }
}
