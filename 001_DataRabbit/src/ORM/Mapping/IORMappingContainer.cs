using DataRabbit.ORM;

namespace DataRabbit.ORM.Mapping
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
    }
}
