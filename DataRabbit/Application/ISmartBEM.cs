using DataRabbit.DBAccessing.ORM;

namespace DataRabbit.Application
{
    /// <summary>
    /// A business entity manager that is itself an ORM accesser of its entity.
    /// </summary>
    public interface ISmartBEM<TEntity> : IOrmAccesser<TEntity>
    {
    }
}
