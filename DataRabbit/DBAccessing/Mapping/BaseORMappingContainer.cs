/*
 * Hands out one object-relational mapping per entity type, building it on first request and
 * caching it. The two convenience overloads ask the schema getter for a DataSchema and pass it to
 * the DataSchema overload. That overload checks the cache under a lock and calls the subclass's
 * CreateORMapping only on a miss. Later requests for a type reuse the cached mapping whatever
 * schema is supplied.
 */
using System;
using System.Reflection.Emit;
using System.Collections.Generic;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// 基础对象关系映像容器类。
    /// </summary>
    public abstract class BaseORMappingContainer : IORMappingContainer
    {
        /// <summary>
        /// 子类实现用于创建对象关系映像的方法。
        /// </summary>
        /// <param name="dataSchema">数据架构</param>
        protected abstract IORMapping<TEntity> CreateORMapping<TEntity>(DataSchema dataSchema);
        
        /// <summary>
        /// Keyed by entity type; each value is the IORMapping&lt;TEntity&gt; created for that same
        /// type, which is what makes the cast on lookup hold.
        /// </summary>
        IDictionary<Type, Object> mappingDictionary = new Dictionary<Type, Object>();

        /// <summary>
        /// 构造一个基础对象关系映像容器实例。
        /// </summary>
        public BaseORMappingContainer() 
        { }

        /// <summary>
        /// 构造一个基础对象关系映像容器实例。
        /// </summary>
        /// <param name="_dataSchemaGetter">数据架构获取者</param>
        public BaseORMappingContainer(IDataSchemaGetter _dataSchemaGetter)
        {
            // Replaces the EntitySchemaGetter set by the field initializer, which runs before this
            // constructor body.
            dataSchemaGetter = _dataSchemaGetter;
        }

        IDataSchemaGetter dataSchemaGetter = new EntitySchemaGetter();

        /// <summary>
        /// 根据类型实体类型(根据默认模式获得主键名称和主键类型）获取对象关系映像。
        /// </summary>
        /// <returns>对象关系映像</returns>
        public IORMapping<TEntity> GetORMapping<TEntity>()
        {
            // The schema is fetched before the cache check, so the getter runs on every call even
            // when the mapping is already cached.
            DataSchema dataSchema = dataSchemaGetter.GetDataSchema<TEntity>();
            return GetORMapping<TEntity>(dataSchema);
        }

        /// <summary>
        /// 根据实体类型获取对象关系映像。
        /// </summary>
        /// <param name="pkeyName">主键名称</param>
        /// <param name="pkeyAutoIncrease">主键是否自动增长</param>
        /// <returns>对象关系映像</returns>
        public IORMapping<TEntity> GetORMapping<TEntity>(String pkeyName, Boolean pkeyAutoIncrease)
        {
            DataSchema dataSchema = dataSchemaGetter.GetDataSchema<TEntity>(pkeyName, pkeyAutoIncrease);
            return GetORMapping<TEntity>(dataSchema);
        }

        /// <summary>
        /// 获取对象关系映像。
        /// </summary>
        /// <param name="dataSchema">数据架构</param>
        /// <returns>对象关系映像</returns>
        public IORMapping<TEntity> GetORMapping<TEntity>(DataSchema dataSchema)
        {
            lock (mappingDictionary)
            {
                Type type = typeof(TEntity);
                if (mappingDictionary.ContainsKey(type))
                {
                    return (IORMapping<TEntity>)mappingDictionary[type];
                }
                // Created while the lock is held, so concurrent first requests for one type
                // produce just one mapping.
                IORMapping<TEntity> v = CreateORMapping<TEntity>(dataSchema);
                mappingDictionary.Add(type, v);
                return v;
            }
        }
    }
}
