/*
 * Reflection utilities with two jobs. One finds the concrete public classes assignable to a base
 * type across the .dll files of a folder. The other sets a property by name from a loosely typed
 * value: SetProperty chains FindProperty, which tries an exact name match before a
 * case-insensitive one, and ConvertValue, which coerces the value (DBNull included) to the
 * property's type before PropertyInfo.SetValue. Both helpers are internal, so other code in the
 * assembly can use the same lookup and conversion rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ESBasic.Helpers
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// 加载目录下的所有 *.dll，返回其中实现/派生自 baseType 的所有非抽象公共类（不含 baseType 本身与泛型定义）。
        /// searchChildFolder 为 true 时也加载各子目录中的 dll；fileNames 未使用。不是 .NET 程序集的文件被跳过。
        /// </summary>
        public static IList<Type> LoadDerivedType(Type baseType, string directory, bool searchChildFolder, IList<string> fileNames)
        {
            IList<Type> result = new List<Type>();
            SearchOption option = searchChildFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string path in Directory.GetFiles(directory, "*.dll", option))
            {
                Assembly asm;
                try
                {
                    // Only a file that is not a managed assembly is skipped; other load failures,
                    // such as FileLoadException, reach the caller.
                    asm = Assembly.LoadFrom(path);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ee)
                {
                    // Keeps the types that could be loaded.
                    types = ee.Types;
                }

                // After a ReflectionTypeLoadException the array holds null in place of each type
                // that failed to load, hence the null test below.
                foreach (Type t in types)
                {
                    // Open generic definitions such as List<T> are dropped because they cannot be
                    // instantiated; baseType itself is dropped even when it is concrete.
                    if (t == null || t == baseType || !t.IsClass || t.IsAbstract || t.ContainsGenericParameters)
                    {
                        continue;
                    }
                    // IsPublic is false for every nested type, so IsNestedPublic is needed to
                    // admit public nested classes; it checks only the type's own modifier.
                    if (!(t.IsPublic || t.IsNestedPublic))
                    {
                        continue;
                    }
                    // A copy of an already loaded assembly found in another folder can give the
                    // same Type again; Contains keeps each type once.
                    if (baseType.IsAssignableFrom(t) && !result.Contains(t))
                    {
                        result.Add(t);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 设置对象的属性值，值先转换为属性的类型（例如 long 转为 int，数字转为枚举或 bool）。
        /// null 或 DBNull 设为 null，不可为 null 的值类型则设为其默认值。对象没有该名称的可写公共属性
        /// （先精确匹配，再忽略大小写）时，不设置任何值。
        /// </summary>
        public static void SetProperty(object obj, string propertyName, object val)
        {
            PropertyInfo property = ReflectionHelper.FindProperty(obj.GetType(), propertyName);
            // GetSetMethod() returns only a public setter, so a property with a private setter or
            // none is silently left unchanged.
            if (property == null || property.GetSetMethod() == null)
            {
                return;
            }
            property.SetValue(obj, ReflectionHelper.ConvertValue(val, property.PropertyType), null);
        }

        #region internal
        /// <summary>
        /// The public, non-indexed instance property of that name: an exact match first, then one
        /// that differs only in case. Null when there is none.
        /// </summary>
        internal static PropertyInfo FindProperty(Type type, string propertyName)
        {
            if (propertyName == null)
            {
                return null;
            }

            PropertyInfo caseInsensitive = null;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because they need index arguments, and SetValue with a null
                // index array would fail on them.
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // An exact match returns at once, even after a case-insensitive candidate was
                // seen: with properties "name" and "Name", searching for "Name" gives "Name".
                if (property.Name == propertyName)
                {
                    return property;
                }
                if (caseInsensitive == null && string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    caseInsensitive = property;
                }
            }
            return caseInsensitive;
        }

        /// <summary>
        /// Converts a value read from the database (or given by a caller) to targetType.
        /// </summary>
        internal static object ConvertValue(object val, Type targetType)
        {
            if (val == null || val is DBNull)
            {
                if (targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                {
                    // Example: DBNull converted to int gives 0, while DBNull converted to int? or
                    // to string gives null.
                    return Activator.CreateInstance(targetType);
                }
                return null;
            }

            if (targetType.IsInstanceOfType(val))
            {
                return val;
            }

            Type realType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (realType.IsInstanceOfType(val))
            {
                return val;
            }

            if (realType.IsEnum)
            {
                if (val is string)
                {
                    return Enum.Parse(realType, (string)val, true);
                }
                // Example: a long 2 for an int-backed enum becomes int 2 and then the member with
                // value 2; Enum.ToObject does not check that the value is defined.
                object number = Convert.ChangeType(val, Enum.GetUnderlyingType(realType), CultureInfo.InvariantCulture);
                return Enum.ToObject(realType, number);
            }

            if (realType == typeof(bool) && val is string)
            {
                string str = ((string)val).Trim();
                if (str == "1")
                {
                    return true;
                }
                if (str == "0")
                {
                    return false;
                }
                // Any other text, such as "yes", makes bool.Parse throw FormatException; "true"
                // and "false" are accepted in any case.
                return bool.Parse(str);
            }

            if (realType == typeof(Guid))
            {
                byte[] bytes = val as byte[];
                return bytes != null ? new Guid(bytes) : new Guid(val.ToString());
            }

            if (realType == typeof(string))
            {
                return Convert.ToString(val, CultureInfo.InvariantCulture);
            }

            // Convert checks range and rounds fractions to even: double 2.5 to int gives 2, and
            // long 3000000000 to int throws OverflowException. The value must implement
            // IConvertible.
            return Convert.ChangeType(val, realType, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
