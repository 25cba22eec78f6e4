/*
 * Keeps a whole table of one entity type in memory, as a dictionary by ID and as a list, and
 * writes changes through to the database. Insert, Update and Delete first commit the change in a
 * transaction scope and only then apply it to both collections, so a failed database call leaves
 * the cache as it was. Every method except the property setters holds the one lock, which keeps
 * database calls and collection edits in step. The TransactionScopeFactory setter must come first,
 * then Initialize or Reload, because dicEntity and entityList start out null. Readers get clones
 * or a fresh list, not the stored collections.
 */
using System;
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;

namespace DataRabbit.DBAccessing.Application.Cache
{
    public class SyncEntityCache<TPKey, TEntity> : ISyncEntityCache<TPKey, TEntity> where TEntity : class, ISyncCachedEntity<TPKey>
    {
        private IDictionary<TPKey, TEntity> dicEntity = null;
        private IList<TEntity> entityList = null;
        private object locker = new object();

        /// <summary>
        /// Column name Delete filters on.
        /// </summary>
        private string pKeyName = "ID";
        /// <summary>
        /// When true, Insert skips the duplicate-key check.
        /// </summary>
        private bool pKeyAutoIncreased = false;
        private TransactionScopeFactory transactionScopeFactory;

        #region ISyncEntityCache<TPKey,TEntity> 成员

        public string PKeyName
        {
            set { pKeyName = value; }
        }

        public bool PKeyAutoIncreased
        {
            set { pKeyAutoIncreased = value; }
        }

        public TransactionScopeFactory TransactionScopeFactory
        {
            set { this.transactionScopeFactory = value; }
        }

        public void Initialize()
        {
            this.Reload();
        }


        public void Reload()
        {
            lock (locker)
            {
                //读取最新数据
                using (TransactionScope scope = this.transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    // The list GetAll returns is kept as is; Insert, Update and Delete later add
                    // to and remove from it.
                    this.entityList = ormAccesser.GetAll();
                    scope.Commit();
                }

                this.dicEntity = new Dictionary<TPKey, TEntity>();
                foreach (TEntity entity in this.entityList)
                {
                    this.dicEntity.Add(entity.GetID(), entity);
                }
            }
        }

        public TEntity GetEntityCopy(TPKey entityID)
        {
            lock (locker)
            {
                if (!this.dicEntity.ContainsKey(entityID))
                {
                    // TEntity is a class, so this is null.
                    return default(TEntity);
                }

                TEntity entity = this.dicEntity[entityID];
                // The clone lets the caller change the result without touching the cached
                // instance.
                return (TEntity)entity.Clone();
            }
        }

        //返回读写的Entity列表拷贝
        public IList<TEntity> GetEntityCopyList()
        {
            lock (locker)
            {
                IList<TEntity> retList = new List<TEntity>();
                foreach (TEntity entity in this.entityList)
                {
                    retList.Add((TEntity)entity.Clone());
                }
                return retList;
            }
        }

        //返回新的列表，其中的Entity是缓存对象的引用（只读，不要修改其中的对象，否则缓存失效）
        public IList<TEntity> GetEntityList4Read()
        {
            lock (locker)
            {
                // A new list holding the same entity references, so a change to any entity in it
                // changes the cache.
                return ESBasic.Collections.CollectionConverter.CopyAllToList<TEntity>(this.entityList);
            }
        }

        public void Insert(TEntity entity)
        {
            lock (locker)
            {
                if (!pKeyAutoIncreased)
                {
                    if (this.dicEntity.ContainsKey(entity.GetID()))
                    {
                        throw new Exception(string.Format("Primary Key Collision ! Target Entity ID is {0} !", entity.GetID()));
                    }
                }

                // Written to the database before the cache; if this throws, neither collection is
                // touched.
                using (TransactionScope scope = this.transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    ormAccesser.Insert(entity);
                    scope.Commit();
                }

                this.dicEntity.Add(entity.GetID(), entity);
                this.entityList.Add(entity);
            }
        }


        public void Update(TEntity entity)
        {
            lock (locker)
            {
                // An ID the cache does not hold throws before any database write.
                if (!this.dicEntity.ContainsKey(entity.GetID()))
                {
                    throw new Exception(string.Format("Target Entity Not Found ! Target Entity ID is {0} !", entity.GetID()));
                }

                using (TransactionScope scope = this.transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    ormAccesser.Update(entity);
                    scope.Commit();
                }

                TEntity preEntity = this.dicEntity[entity.GetID()];
                this.dicEntity.Remove(entity.GetID());
                this.entityList.Remove(preEntity);
                this.dicEntity.Add(entity.GetID(), entity);
                // The new instance goes to the end of the list, so an update moves the entity to
                // the last position.
                this.entityList.Add(entity);
            }
        }

        public void Delete(TPKey id)
        {
            lock (locker)
            {
                // An unknown ID returns quietly, with no database call.
                if (!this.dicEntity.ContainsKey(id))
                {
                    return;
                }

                using (TransactionScope scope = this.transactionScopeFactory.NewTransactionScope(false))
                {
                    IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                    // Deletes the rows whose pKeyName column equals id.
                    ormAccesser.Delete(new Filter(pKeyName,id));
                    scope.Commit();
                }
                TEntity oldEntity = this.dicEntity[id];
                this.dicEntity.Remove(id);
                this.entityList.Remove(oldEntity);
            }
        }

        #endregion
    }
}
