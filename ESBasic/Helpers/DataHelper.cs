/*
 * Moves values between ADO.NET rows or commands and plain objects by reflection, matching column
 * and parameter names to public property names. Data flows from row to object in
 * ConvertRowToObject and RefreshEntityFields, with values converted by
 * ReflectionHelper.ConvertValue. It flows from object to command in FillCommandParameterValue,
 * where null becomes DBNull.Value through GetSafeDbValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ESBasic.Helpers
{
    public static class DataHelper
    {
        /// <summary>
        /// 由数据行创建 T 的对象：每个可写的公共属性，若行中有同名列（不区分大小写），则以该列的值赋值。
        /// 值为 DBNull 时属性保留构造函数给出的值。值先转换为属性的类型（例如 decimal 转为 int，数字转为枚举或 bool）。
        /// T 须有公共的无参构造函数。
        /// </summary>
        public static T ConvertRowToObject<T>(DataRow row)
        {
            // Boxed once, so that the properties of a struct T are set on the same instance.
            object obj = Activator.CreateInstance(typeof(T));
            DataColumnCollection columns = row.Table.Columns;
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers and read-only properties are skipped; SetValue on an indexer would need
                // index arguments.
                if (property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // DataColumnCollection.Contains and the row indexer match names ignoring case, so
                // a property Name also finds a column NAME.
                if (!columns.Contains(property.Name))
                {
                    continue;
                }

                object val = row[property.Name];
                if (val is DBNull)
                {
                    continue;
                }
                property.SetValue(obj, ReflectionHelper.ConvertValue(val, property.PropertyType), null);
            }
            // Unboxing returns the same instance whose properties were set.
            return (T)obj;
        }

        /// <summary>
        /// 以数据行中指定列的值刷新实体的同名属性（例如读取实体后再载入 Blob 列）。
        /// 行中没有的列与实体没有可写同名属性的列被跳过；DBNull 设为 null（值类型则为其默认值）。列表为 null 时不刷新任何属性。
        /// </summary>
        public static void RefreshEntityFields(object entity, DataRow row, IList<string> columns)
        {
            if (columns == null)
            {
                return;
            }

            foreach (string column in columns)
            {
                // Columns missing from the row are skipped before any property lookup.
                if (!row.Table.Columns.Contains(column))
                {
                    continue;
                }
                PropertyInfo property = ReflectionHelper.FindProperty(entity.GetType(), column);
                if (property == null || property.GetSetMethod() == null)
                {
                    continue;
                }
                // Unlike ConvertRowToObject, a DBNull here is passed on to ConvertValue rather
                // than skipped, so it overwrites the current value.
                property.SetValue(entity, ReflectionHelper.ConvertValue(row[column], property.PropertyType), null);
            }
        }

        /// <summary>
        /// 以实体的属性值填充命令的参数：参数名去掉前缀字符（@ 或 :）后即属性名。
        /// 没有可读同名属性的参数保留原值；属性值为 null 时参数值为 DBNull.Value。
        /// </summary>
        public static void FillCommandParameterValue(IDbCommand command, object entity)
        {
            Type entityType = entity.GetType();
            foreach (IDataParameter parameter in command.Parameters)
            {
                string name = parameter.ParameterName;
                // A parameter with no name cannot map to any property.
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                // Only one leading character is removed, e.g. "@UserName" looks up UserName; a
                // name with any other prefix is looked up as it stands.
                if (name[0] == '@' || name[0] == ':')
                {
                    name = name.Substring(1);
                }

                PropertyInfo property = ReflectionHelper.FindProperty(entityType, name);
                if (property == null || property.GetGetMethod() == null)
                {
                    continue;
                }
                // Null becomes DBNull.Value, so the provider sends SQL NULL instead of treating
                // the parameter as unset.
                parameter.Value = DataHelper.GetSafeDbValue(property.GetValue(entity, null));
            }
        }

        /// <summary>
        /// 实体的属性值（未做 DBNull 转换）。Null when the entity has no readable public property of
        /// that name.
        /// </summary>
        public static object GetColumnValue(object entity, string propertyName)
        {
            PropertyInfo property = ReflectionHelper.FindProperty(entity.GetType(), propertyName);
            if (property == null || property.GetGetMethod() == null)
            {
                return null;
            }
            // Returns null both for a missing property and for a property whose value is null;
            // callers cannot tell the two apart.
            return property.GetValue(entity, null);
        }

        /// <summary>
        /// null 转为 DBNull.Value，其它值原样返回。
        /// </summary>
        public static object GetSafeDbValue(object obj)
        {
            if (obj == null)
            {
                return DBNull.Value;
            }
            return obj;
        }
    }
}
