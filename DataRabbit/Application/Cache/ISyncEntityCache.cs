/*
 * Contract for a cache that writes each Insert, Update and Delete both to the database and to its
 * own store, and hands out copies on reads.
 */
using System.Collections.Generic;

namespace DataRabbit.Application.Cache
{
    /// <summary>
    /// 实体自己在Insert\Update\Delete时即同步缓存
    /// </summary>
    /// <typeparam name="TPKey"></typeparam>
    /// <typeparam name="TEntity"></typeparam>
    public interface ISyncEntityCache<TPKey, TEntity>
        where TEntity:class, ISyncCachedEntity<TPKey>
    {
        /// <summary>
        /// Names the key column that the delete filter is built on.
        /// </summary>
        string PKeyName
        {
            set;
        }

        bool PKeyAutoIncreased
        {
            set;
        }

        TransactionScopeFactory TransactionScopeFactory
        {
            set;
        }

        void Initialize();

        void Insert(TEntity entity);

        void Update(TEntity entity);

        void Delete(TPKey id);

        TEntity GetEntityCopy(TPKey entityID);

        IList<TEntity> GetEntityListCopy();
    }
}
