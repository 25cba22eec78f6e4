/*
 * Loads every entity of one type, or the ones a subclass's filter tree selects, through a
 * transaction scope, indexes them by ID and answers lookups from memory. Refresh reads the rows,
 * builds a fresh dictionary, swaps it in under the lock, clears the cached list and then raises
 * CacheRefreshed; Initialize is just a first Refresh. GetEntity falls back to one Refresh on a
 * miss, and GetEntityList builds its flat list lazily under the same lock. The
 * TransactionScopeFactory setter must be called before any Refresh, because every read opens its
 * scope from it.
 */
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using ESBasic;
using DataRabbit.DBAccessing.Core;
using ESBasic.ObjectManagement.Cache;

namespace DataRabbit.DBAccessing.Application.Cache
{
    /// <summary>
    /// Read cache. Refresh builds a new dictionary and then swaps the reference, so a reader sees
    /// either the old set or the new one; the swap and the built list share one lock.
    /// </summary>
    public class EntityCache<TPKey, TEntity>: IEntityCache<TPKey,TEntity> where TEntity : class, ICachedEntity<TPKey>
    { 
   
        /// <summary>
        /// Raised after each swap; any exception a handler throws is caught and dropped by Refresh.
        /// </summary>
        public event CbSimple CacheRefreshed;

        protected IDictionary<TPKey, TEntity> DictionaryEntity { get { return dicEntity; } }


        private IDictionary<TPKey, TEntity> dicEntity = new Dictionary<TPKey, TEntity>();
        private IList<TEntity> entityList = null;
        private object locker = new object();

        
       
        public EntityCache(){
            // The empty handler keeps the event non-null, so Refresh can invoke it without a null
            // check.
            this.CacheRefreshed += new CbSimple(() => { });
        }

        private TransactionScopeFactory transactionScopeFactory;

        #region ICache<TPKey>成员



        public void Initialize()
        {
            this.Refresh();
        }

        public TransactionScopeFactory TransactionScopeFactory
        {
            set { this.transactionScopeFactory = value; }
        }

        public void Refresh()
        {
            IFilterTree tree = this.CreateFilterTree();
            IList<TEntity> list = null;
            //读取最新数据
            using (TransactionScope scope = this.transactionScopeFactory.NewTransactionScope(false))
            {
                IOrmAccesser<TEntity> ormAccesser = scope.NewOrmAccesser<TEntity>();
                // A null tree, the base class default, loads the whole table.
                if (tree == null)
                {
                    list = ormAccesser.GetAll();
                }
                else
                {
                    list = ormAccesser.GetMuch(tree);
                }
                scope.Commit();
            }
           

            //生成字典

            IDictionary<TPKey, TEntity> newDic = new Dictionary<TPKey, TEntity>();

            foreach (TEntity entity in list)
            {
                // Add throws on a repeated ID, which aborts Refresh before the swap and leaves the
                // old dictionary in place.
                newDic.Add(entity.GetID(), entity);
            }


            lock (this.locker)
            {
                this.dicEntity = newDic;
                // Clearing the list makes the next GetEntityList rebuild it from the new
                // dictionary.
                this.entityList = null;
            }

            try
            {
                this.CacheRefreshed();
            }
            catch
            {
            }
        }

        public TEntity GetEntity(TPKey entityID)
        {
            // A miss reloads the whole table, so each lookup of an ID that is not in the database
            // costs a full read.
            if (!this.dicEntity.ContainsKey(entityID))
            {
                this.Refresh();
            }
            // Reading the reference once keeps the check and the indexer on the same dictionary,
            // even if another Refresh swaps it meanwhile.
            IDictionary<TPKey, TEntity> dic = this.dicEntity;
            if (!dic.ContainsKey(entityID))
            {
                return null;
            }

            return dic[entityID];
        }

        public IList<TEntity> GetEntityList()
        {
            lock (this.locker)
            {
                if (this.entityList == null)
                {
                    IList<TEntity> list = new List<TEntity>();
                    foreach (TEntity entity in this.dicEntity.Values)
                    {
                        list.Add(entity);
                    }
                    this.entityList = list;
                }

                return this.entityList;
            }
        }

        //子类覆盖生成过滤器树
        protected virtual IFilterTree CreateFilterTree()
        {
            return null;
        }


        #endregion

    }
}
