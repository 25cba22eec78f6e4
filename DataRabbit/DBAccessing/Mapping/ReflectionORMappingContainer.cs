/*
 * Supplies reflection-based mappings to BaseORMappingContainer: the base class calls
 * CreateORMapping with an entity type's DataSchema, and this override wraps that schema in a
 * ReflectionORMapping.
 */
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// 使用反射实现的IORMappingContainer.
    /// <see cref="ReflectionORMapping"/>
    /// </summary>
    public class ReflectionORMappingContainer : BaseORMappingContainer
    {
        public ReflectionORMappingContainer() : base() { }
        public ReflectionORMappingContainer(IDataSchemaGetter _schemaGetter) : base(_schemaGetter) { }
        protected override DBAccessing.Mapping.IORMapping<TEntity> CreateORMapping<TEntity>(DataSchema schema)
        {
            return new ReflectionORMapping<TEntity>(schema);
        }
    }
}
