/*
 * Builds each mapping by emitting a new type with ORMappingEmitter and instantiating it, using "@"
 * as the parameter prefix unless another prefix is given.
 */
using System;
using System.Reflection.Emit;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// 对象关系映像容器类。
    /// </summary>
    public sealed class ORMappingContainer : BaseORMappingContainer
    {
        ORMappingEmitter emitter;

        /// <summary>
        /// 构造一个对象关系映像容器实例。
        /// </summary>
        public ORMappingContainer() 
        {
            emitter = new ORMappingEmitter("@");
        }

        /// <summary>
        /// 构造一个对象关系映像容器实例。
        /// </summary>
        /// <param name="schemaAccesser">数据架构访问器</param>
        /// <param name="parameterPrefix">参数前缀</param>
        public ORMappingContainer(IDataSchemaAccesser schemaAccesser, String parameterPrefix) : base((IDataSchemaGetter)schemaAccesser) 
        { 
            // The accesser reaches the base as an IDataSchemaGetter through an explicit cast,
            // which throws InvalidCastException if it does not implement that interface.
            emitter = new ORMappingEmitter(parameterPrefix);
        }

        /// <summary>
        /// 实现用于创建对象关系映像的方法。
        /// </summary>
        /// <param name="dataSchema">数据架构</param>
        protected override IORMapping<TEntity> CreateORMapping<TEntity>(DataSchema dataSchema)
        {
            Type entityType = typeof(TEntity);
            // A fresh type is emitted on each call; the base cache limits this to once per entity
            // type per container.
            Type mappingType = emitter.CreateORMappingType(entityType, dataSchema);
            // Activator.CreateInstance needs the emitted type to have a public parameterless
            // constructor.
            return (IORMapping<TEntity>)Activator.CreateInstance(mappingType);
        }
    }
}
