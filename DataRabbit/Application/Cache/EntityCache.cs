/*
 * Keeps an in-memory ID-to-entity map loaded through a scope from TransactionScopeFactory, which
 * must be set before Initialize. Refresh builds a new dictionary off to the side and swaps it in,
 * so readers keep the old one until then. GetEntity reloads on a miss, and GetEntityList builds
 * its list lazily. Overriding CreateFilterTree narrows what is loaded.
 */
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Mapping;
using ESBasic;
using ESBasic.ObjectManagement.Cache;

namespace DataRabbit.Application.Cache
{
    /// <summary>
    /// Read cache reloaded on demand. Only the swap in Refresh and the built list share a lock; it
    /// never sees this process's writes until Refresh runs.
    /// </summary>
    public class EntityCache<TPKey, TEntity> : IEntityCache<TPKey, TEntity>, ICache   
        where TEntity:class, ICachedEntity<TPKey>
    {
        private IDictionary<TPKey, TEntity> dicEntity = new Dictionary<TPKey, TEntity>();
        private IList<TEntity> entityList = null;
        private object locker = new object();

        public EntityCache()
            :base()
        {
            // An empty handler keeps CacheRefreshed non-null, so Refresh can raise it without a
            // null check even when nobody has subscribed.
            this.CacheRefreshed += delegate() { };
        }

        #region IEntityCache<TPKey,TEntity> 成员

        protected IDictionary<TPKey, TEntity> DictionaryEntity
        {
            get
            {
                return dicEntity;
            }
        }

        public event CbSimple CacheRefreshed;    

        private TransactionScopeFactory transactionScopeFactory;
        public TransactionScopeFactory TransactionScopeFactory
        {
            set { transactionScopeFactory = value; }
        }

        public void Initialize()
        {
            this.Refresh();
        }

        public void Refresh()
        {
            IFilterTree tree = this.CreateFilterTree();
            
            IList<TEntity> list = null;
            IOrmAccesser<TEntity> ormAccesser = null;
            // Passing false means the scope opens no transaction, so the load runs without one and
            // Commit returns at once.
            using (TransactionScope scope = transactionScopeFactory.NewTransactionScope(false))
            {                
                ormAccesser = scope.NewOrmAccesser<TEntity>();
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

            IDictionary<TPKey, TEntity> dic = new Dictionary<TPKey, TEntity>();
            foreach (TEntity entity in list)
            {
                // Add throws on a repeated ID, and the exception leaves Refresh before the swap,
                // so the old dictionary stays in use.
                dic.Add(entity.GetID(), entity);
            }

            lock (this.locker)
            {
                this.dicEntity = dic;
                this.entityList = null;
            }
            // Handler exceptions are swallowed so that a faulty subscriber cannot fail a refresh
            // that has already taken effect.
            try
            {
                CacheRefreshed();
            }
            catch
            { }
        }

        public TEntity GetEntity(TPKey entityID)
        {
            // Every miss costs a full reload, so an ID absent from the database reloads on each
            // call and still returns null.
            if (!this.dicEntity.ContainsKey(entityID))
            {
                Refresh();
            }

            // Reading the field once means the check and the lookup use the same dictionary, even
            // if another Refresh swaps it between them.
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
                // The same list instance goes to every caller until the next Refresh sets it to
                // null; its order follows the dictionary's enumeration.
                if (this.entityList == null)
                {
                    IList<TEntity> tempList = new List<TEntity>();
                    foreach (TEntity entity in this.dicEntity.Values)
                    {
                        tempList.Add(entity);
                    }
                    entityList = tempList;
                }

                return entityList;
            }
        }       
        #endregion        

        /// <summary>
        /// 如果返回null，则表示检索整个数据表
        /// </summary>
        /// <returns></returns>
        protected virtual IFilterTree CreateFilterTree()
        {
            return null;
        }
    }
}
