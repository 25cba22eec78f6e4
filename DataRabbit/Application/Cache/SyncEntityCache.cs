/*
 * Holds the whole table in a dictionary and a list that are changed together under one lock, which
 * every read and write takes. Initialize loads both and must run first, after
 * TransactionScopeFactory is set; until then the collections are null. Each write goes to the
 * database first and touches the cache only after that call returns, so a failed database call
 * leaves the cache as it was.
 */
using System;
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Mapping;

namespace DataRabbit.Application.Cache
{
    /// <summary>
    /// 实体自己在Insert\Update\Delete时即同步缓存，该接口采用线程锁锁住整个方法体。
    /// </summary>
    public class SyncEntityCache<TPKey,TEntity>:ISyncEntityCache<TPKey,TEntity>
        where TEntity:class, ISyncCachedEntity<TPKey>
    {
        private IDictionary<TPKey, TEntity> dicEntity = null;
        private IList<TEntity> entityList = null;

        private object locker = new object();

        /// <summary>
        /// Delete filters on this column, so it must name the table's key column whenever that
        /// column is not called ID.
        /// </summary>
        private string pKeyName = "ID";
        public string PKeyName
        {            
            set { pKeyName = value; }
        }

        private bool pKeyAutoIncreased = false;
        public bool PKeyAutoIncreased
        {            
            set { pKeyAutoIncreased = value; }
        }      

        private TransactionScopeFactory transactionScopeFactory;
        public TransactionScopeFactory TransactionScopeFactory
        {
            set
            {
                transactionScopeFactory = value;
            }
        }

        public void Initialize()
        {
            lock (locker)
            {
                // Every write below uses the same kind of transaction-less scope, so each database
                // call stands alone and Commit does nothing.
                using (TransactionScope scope = transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    // This list is kept and later changed by Insert and Update, so GetAll must
                    // return a list that accepts Add and Remove.
                    entityList = ormAccesser.GetAll();
                    scope.Commit();
                }

                dicEntity = new Dictionary<TPKey, TEntity>();
                foreach (TEntity entity in entityList)
                {
                    dicEntity.Add(entity.GetID(), entity);
                }
            }

        }

        public TEntity GetEntityCopy(TPKey entityID)
        {
            lock (locker)
            {
                if (!dicEntity.ContainsKey(entityID))
                {
                    return null;
                }

                // Returns what Clone gives back instead of the stored instance.
                return (TEntity)dicEntity[entityID].Clone();
            }
        }

        public IList<TEntity> GetEntityListCopy()
        {
            lock (locker)
            {
                // Hands out the result of CopyAllToList rather than the cached list itself, and
                // takes it while the lock keeps writers out.
                return ESBasic.Collections.CollectionConverter.CopyAllToList(entityList);
            }
        }

        public void Insert(TEntity entity)
        {
            lock (locker)
            {
                // With auto-increased keys the collision check is skipped, and the cache key is
                // read through GetID only after the insert.
                if (!this.pKeyAutoIncreased)
                {
                    if (dicEntity.ContainsKey(entity.GetID()))
                    {
                        throw new Exception(string.Format("Primary Key Collision ! Target Entity ID is {0} !", entity.GetID()));
                    }
                }

                using (TransactionScope scope = transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    ormAccesser.Insert(entity);

                    scope.Commit();
                }

                dicEntity.Add(entity.GetID(), entity);
                entityList.Add(entity);
            }           
        }

        public void Update(TEntity entity)
        {
            lock (locker)
            {
                if (!dicEntity.ContainsKey(entity.GetID()))
                {
                    throw new Exception(string.Format("Target Entity Not Found ! Target Entity ID is {0} !", entity.GetID()));
                }

                using (TransactionScope scope = transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    ormAccesser.Update(entity);

                    scope.Commit();
                }

                TEntity oldEntity = dicEntity[entity.GetID()];
                dicEntity.Remove(entity.GetID());
                // The old instance is removed and the new one appended, so an updated entity moves
                // to the end of the list.
                entityList.Remove(oldEntity);

                dicEntity.Add(entity.GetID(), entity);
                entityList.Add(entity);
            }
            
        }       

        public void Delete(TPKey id)
        {
            lock (locker)
            {
                // An unknown ID returns quietly without touching the database.
                if (!dicEntity.ContainsKey(id))
                {
                    return;
                }

                using (TransactionScope scope = transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    ormAccesser.Delete(new Filter(pKeyName, id));

                    scope.Commit();
                }

                TEntity oldEntity = dicEntity[id];
                dicEntity.Remove(id);
                entityList.Remove(oldEntity);
            }
        }
    }
}
