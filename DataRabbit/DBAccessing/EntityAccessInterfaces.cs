using System.Collections.Generic;

namespace DataRabbit.DBAccessing
{
    /// <summary>
    /// The reading side of an ORM accesser, as GenericBEM uses it.
    /// </summary>
    public interface IEntityQuerist<TEntity>
    {
        IList<TEntity> GetAll();
    }

    /// <summary>
    /// The writing side of an ORM accesser, as GenericBEM uses it.
    /// </summary>
    public interface IEntityModifier<TEntity>
    {
        void Insert(TEntity entity);
        void Update(TEntity entity);
    }
}
