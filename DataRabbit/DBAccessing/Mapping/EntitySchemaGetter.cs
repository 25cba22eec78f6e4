/*
 * Extracts a DataSchema for an entity type through DataSchemaHelper and keeps it per type, so each
 * type is distilled at most once per getter instance.
 */
using System;
using System.Collections.Generic;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// 实体数据架构获取者。
    /// </summary>
    public class EntitySchemaGetter : IDataSchemaGetter
    {
        /// <summary>
        /// 类型到数据架构的映射
        /// </summary>
        Dictionary<Type, DataSchema> schemaDictionary = new Dictionary<Type, DataSchema>();
       
        /// <summary>
        /// 获取指定实体类型的数据架构
        /// </summary>
        /// <returns>数据架构</returns>
        public DataSchema GetDataSchema<TEntity>()
        {
            // Passes null and false; what these mean for the key is left to
            // DataSchemaHelper.DistillSchema.
            return GetDataSchema<TEntity>(null, false);
        }
        
        /// <summary>
        /// 获取指定实体类型的数据架构
        /// </summary>
        /// <param name="pkeyName">自定义的主键名称</param>
        /// <param name="pkeyAutoIncrease">主键是否自动增长</param>
        /// <returns>数据架构</returns>
        public DataSchema GetDataSchema<TEntity>(String pkeyName, Boolean pkeyAutoIncrease)
        {
            lock (schemaDictionary)
            {
                Type type = typeof(TEntity);
                // The cache is keyed only by type, so pkeyName and pkeyAutoIncrease take effect
                // only on the first request for a type; for example, asking for ("Id", true) after
                // ("Code", false) still returns the "Code" schema.
                if (!schemaDictionary.ContainsKey(type))
                {
                    DataSchema dataSchema = DataSchemaHelper.DistillSchema(typeof(TEntity), pkeyName, pkeyAutoIncrease);
                    schemaDictionary.Add(type, dataSchema);
                }
                return schemaDictionary[type];
            }
        }
    }
}
