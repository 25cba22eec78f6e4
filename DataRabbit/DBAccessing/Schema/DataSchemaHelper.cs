/*
 * Compares and derives table schemas. One VerifyDataSchema checks that a DataTable has every
 * column a DataSchema requires with a compatible type; the other checks that an entity type has a
 * property for every column of a table. DistillSchema builds a DataSchema from a table's columns
 * or from an entity type's simple-typed public properties, optionally marking a primary key.
 * CreateTableFormEntitys feeds that schema to an IDataSchemaAccesser for each given type that
 * carries EntityAttribute.
 */
using System;
using DataRabbit.DBAccessing.ORM;
using ESBasic.Helpers;
using System.Data;
using System.Reflection;

namespace DataRabbit.DBAccessing.Schema
{
	/// <summary>
	/// 用于比较两种DataSchema的工具类
	/// </summary>
	public class DataSchemaHelper
	{
        /// <summary>
        /// A null requirement passes; columns of destTable that are not required are ignored.
        /// </summary>
        public static bool VerifyDataSchema(DataSchema required, DataTable destTable)
        {			   
            if(required == null)
            {
                return true;
            }

			foreach(ColumnSchema require in required.ColumnSchemaList)
			{
				bool foundIt = false;
				//查找给定列
				foreach(DataColumn col in destTable.Columns)
				{
					// Names are compared without regard to case, through ToUpper.
					if(col.ColumnName.ToUpper() == require.ColumnName.ToUpper())
					{
						foundIt = true;
						//类型布不匹配
						if(TypeHelper.IsNumbericType(col.DataType)  &&  TypeHelper.IsNumbericType(require.ColumnType))
						{
							// Any two types TypeHelper counts as numeric are taken as matching,
							// even if they differ.
							break;
						}
						else if(col.DataType != require.ColumnType)
						{
							return false;
						}							
						break;
					}				
				}
			    
				//找不到该列
				if(!foundIt)
				{
					return false;
				}
			}
            return true;
        }

        /// <summary>
        /// 验证给定的DataTable的列是否在Entity中都存在相应的属性。
        /// </summary>
        /// <param name="required"></param>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public static bool VerifyDataSchema(DataTable required, Type entityType, out string msg)
        {
            msg = null;
            foreach (DataColumn col in required.Columns)
			{
                // GetProperty matches the name with case, so a column named id does not match a
                // property named ID.
                PropertyInfo pInfo = entityType.GetProperty(col.ColumnName);
                if (pInfo == null)
                {
                    msg = string.Format("Property named {0} not found in Entity!", col.ColumnName);
                    return false;
                }
			}		

            return true;
        }      

		public static DataSchema DistillSchema(DataTable dt)
		{
			DataSchema schema = new DataSchema();
			foreach(DataColumn col in dt.Columns)
			{
				ColumnSchema colSchema = new ColumnSchema(col.ColumnName, col.DataType);
				schema.AddColumnSchema(colSchema);
			}
			return schema;
		}

        public static DataSchema DistillSchema(Type entityType)
        {
            DataSchema schema = new DataSchema();
            foreach (PropertyInfo info in entityType.GetProperties())
            {
                // Properties TypeHelper does not count as simple get no column.
                if (!TypeHelper.IsSimpleType(info.PropertyType))
                {
                    continue;
                }
                Type columnType = info.PropertyType;
                if (info.PropertyType.IsEnum)
                {
                    // Enums are stored as int.
                    columnType = typeof(int);
                }
                ColumnSchema columnSchema = new ColumnSchema(info.Name, columnType);
                schema.AddColumnSchema(columnSchema);
            }
            return schema;
        }

        /// <summary>
        /// As DistillSchema(entityType), with pkeyName as the primary key (auto-increased when
        /// pkeyAutoIncrease).
        /// </summary>
        public static DataSchema DistillSchema(Type entityType, string pkeyName, bool pkeyAutoIncrease)
        {
            DataSchema schema = DistillSchema(entityType);
            // A null pkeyName matches no column, so no key is marked.
            ColumnSchema pkey = schema.GetColumnSchema(pkeyName);
            if (pkey != null)
            {
                pkey.IsPrimaryKey = true;
                pkey.AutoIncreased = pkeyAutoIncrease;
            }
            return schema;
        }

        /// <summary>
        /// 批量建立程序集中Entity类型对象对应的数据库表
        /// </summary>
        /// <param name="asm"></param>
        public static void CreateTableFormAssembly(IDataSchemaAccesser oper, Assembly asm)
        {
            // Passes every type in the assembly; the loop below skips those without
            // EntityAttribute.
            CreateTableFormEntitys(oper,asm.GetTypes());
        }

        public static void CreateTableFormEntitys(IDataSchemaAccesser oper, params Type[] entityTypes)
        {
            foreach (Type entityType in entityTypes)
            {
                if (entityType.GetCustomAttributes(typeof(EntityAttribute), false).Length <= 0)
                {
                    continue;
                }
                // The table takes the class's simple name from TypeHelper.
                oper.CreateTable(TypeHelper.GetClassSimpleName(entityType), DistillSchema(entityType), false);
            }
        }
    }
}
