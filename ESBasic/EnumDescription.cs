/*
 * Attaches a display text to an enum or enum member and reads it back through reflection.
 * GetFieldText resolves a value to its declared member name and then to that field's attribute. It
 * falls back to ToString for values with no single member, and to the bare member name when the
 * attribute is absent.
 */
using System;
using System.Reflection;

namespace ESBasic
{
    /// <summary>
    /// 枚举及枚举成员的描述文本。例如 ComparisonOperators 的成员以描述保存其 SQL 运算符。
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class EnumDescription : Attribute
    {
        private string text;

        public EnumDescription(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// 描述文本，原样返回（不去除空格）。
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
        }

        /// <summary>
        /// 返回枚举值对应成员上 EnumDescription 的文本。
        /// 不对应单个成员的值（例如标志的组合）返回其 ToString()；没有该特性的成员返回其名称。
        /// </summary>
        public static string GetFieldText(object enumValue)
        {
            Type enumType = enumValue.GetType();
            // Enum.GetName returns null for undeclared values, e.g. (Color)99 when no member has
            // 99, which sends them to the ToString branch.
            string fieldName = Enum.GetName(enumType, enumValue);
            if (fieldName == null)
            {
                return enumValue.ToString();
            }

            FieldInfo field = enumType.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            // AllowMultiple is false, so at most one attribute can be found and the first is
            // taken.
            object[] attrs = field.GetCustomAttributes(typeof(EnumDescription), false);
            if (attrs.Length == 0)
            {
                return fieldName;
            }

            return ((EnumDescription)attrs[0]).Text;
        }
    }
}
