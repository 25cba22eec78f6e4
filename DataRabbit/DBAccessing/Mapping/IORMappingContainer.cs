using DataRabbit.DBAccessing.ORM;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// 用于保存EntityType与ORMapping信息的容器。
    /// </summary>
    public interface IORMappingContainer
    {
        /// <summary>
        /// 获得正确的ORMapping。
        /// </summary>
        IORMapping<TEntity> GetORMapping<TEntity>();

        /// <summary>
        /// The mapping built from the given schema.
        /// </summary>
        IORMapping<TEntity> GetORMapping<TEntity>(DataRabbit.DBAccessing.Schema.DataSchema schema);
    }
}
