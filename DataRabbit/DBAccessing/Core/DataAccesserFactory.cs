/*
 * Maps each DataBaseType to an accesser class and builds instances of that class by reflection.
 * The static map starts with entries for SQL Server and Oracle. Register replaces an entry, Remove
 * drops one, and LoadDataRabbits scans a directory for IDataAccesser types and registers each
 * under the DataBaseType its own instance reports. The CreateDataAccesser overloads look up the
 * class and pass constructor arguments by position through Activator.CreateInstance, so each needs
 * a matching public constructor. An unregistered type yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Core
{
    public static class DataAccesserFactory
    {
        /// <summary>
        /// Filled once when the class is first used; all methods below read and change this one
        /// map.
        /// </summary>
        private static IDictionary<DataBaseType, Type> DicADOType = Initialize();

        /// <summary>
        /// 初始化方法,传入基本类型映射类
        /// </summary>
        private static IDictionary<DataBaseType, Type> Initialize()
        {
            IDictionary<DataBaseType, Type> dic = new Dictionary<DataBaseType, Type> ( );
            dic.Add ( DataBaseType.SqlServer, typeof ( SqlAccesser ) );
            dic.Add ( DataBaseType.Oracle,typeof(OracleAccesser));
            return dic;
        }

        /// <summary>
        /// 外部注册ADOAccesser类。ADOType必须继承AccesserImp.
        /// </summary>
        /// <param name="dbType"></param>
        /// <param name="adoType"></param>
        public static void Register(DataBaseType dbType,Type adoType)
        {
            // Removing first lets a second Register for the same type replace the entry instead of
            // throwing.
            if(DicADOType.ContainsKey(dbType))
            {
                DicADOType.Remove(dbType);
            }

            DicADOType.Add(dbType,adoType);
        }

        /// <summary>
        /// 注销DataBaseType相关的映射类。
        /// </summary>
        /// <param name="dbType"></param>
        public static void Remove(DataBaseType dbType)
        {
            if(DicADOType.ContainsKey(dbType))
            {
                DicADOType.Remove(dbType);
            }
        }

        /// <summary>
        /// 工厂方法
        /// </summary>
        /// <param name="config"></param>
        /// <param name="useEmit"></param>
        /// <returns></returns>
        public static IDataAccesser CreateDataAccesser(DataConfiguration config, bool useEmit)
        {
            // The resulting constructor call gets null for both the logger and the schema.
            return CreateDataAccesser(config, useEmit, null, null);
        }

        public static IDataAccesser CreateDataAccesser(DataConfiguration config, bool useEmit, IDBOperationLogger dBExceptionFilter, DataRabbit.DBAccessing.Schema.DataBaseSchema dbSchema)
        {
            // Returns null, not an exception, for a type no one registered.
            if (!DicADOType.ContainsKey(config.DataBaseType))
            {
                return null;
            }

            Type type = DicADOType[config.DataBaseType];

            // The type needs a public constructor taking (DataConfiguration, bool,
            // IDBOperationLogger, DataBaseSchema) in that order, or CreateInstance throws.
            object[] paraArray = new object[4];
            paraArray[0] = config;
            paraArray[1] = useEmit;
            paraArray[2] = dBExceptionFilter;
            paraArray[3] = dbSchema;

            return (IDataAccesser)Activator.CreateInstance(type,paraArray);
        }

        /// <summary>
        /// This overload needs a constructor taking (string, int, bool, IDBOperationLogger) in that
        /// order, and always passes 30 as the int.
        /// </summary>
        public static IDataAccesser CreateDataAccesser(DataBaseType dbType, string connStr, bool useEmit, IDBOperationLogger dBExceptionFilter)
        {
            if (!DicADOType.ContainsKey(dbType))
            {
                return null;
            }

            Type type = DicADOType[dbType];

            object[] paraArray = new object[4];
            paraArray[0] = connStr;
            paraArray[1] = 30;
            paraArray[2] = useEmit;
            paraArray[3] = dBExceptionFilter;

            return (IDataAccesser)Activator.CreateInstance(type, paraArray);
        }

        /// <summary>
        /// 获取已经注册数据源类型列表。
        /// </summary>
        public static IList<DataBaseType> DataBaseTypeList
        {
            get
            {
                // A copy of the keys, so changing the returned list does not change the
                // registrations.
                IList<DataBaseType> retList = new List<DataBaseType>();
                foreach(DataBaseType dbType in DicADOType.Keys)
                {
                    retList.Add(dbType);
                }
                return retList;
            }
        }

        /// <summary>
        /// 加载某个目录下的所有ADOAccesser.要求这些类必须有以DataConfiguration为参数的构造器。
        /// </summary>
        /// <param name="dir"></param>
        public static void LoadDataRabbits(string dir)
        {
            // Each type found is built once with a fresh DataConfiguration only to ask which
            // DataBaseType it serves; a later type with the same answer replaces an earlier one
            // through Register.
            IList<Type> allDataRabbits = ReflectionHelper.LoadDerivedType(typeof(IDataAccesser),dir,false,null);
            foreach(Type rabbit in allDataRabbits)
            {
                object[] paraArray = new object[1];
                paraArray[0] = new DataConfiguration();
                // A type without a public constructor taking a DataConfiguration makes this throw,
                // which stops the loop and skips the types after it.
                IDataAccesser ado = ( IDataAccesser )Activator.CreateInstance(rabbit, paraArray);
                Register(ado.DataBaseType, rabbit);
            }
        }


        
    }
}
