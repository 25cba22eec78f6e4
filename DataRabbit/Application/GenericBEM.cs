/*
 * Runs single entity operations inside a scope supplied by the caller, asking that scope for a
 * fresh ORM accesser on each call. Nothing here commits or rolls back: that stays with whoever
 * owns the scope, and a transactional scope disposed without a commit drops these changes.
 */
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.Application
{
    /// <summary>
    /// 普通业务执行模块，构造时传入一个TransactionScope，支持数据操作
    /// </summary>
    public class GenericBEM<TEntity>
    {
        private TransactionScope transactionScope;       

        public GenericBEM(TransactionScope scope)
        {
            this.transactionScope = scope;
        }

        public void Insert(TEntity entity)
        {
            // Taking the accesser through the scope records the entity's table for the scope's
            // logger.
            IOrmAccesser<TEntity> ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Insert(entity);
        }          

        public void BatchInsert(IList<TEntity> entityList)
        {
            IOrmAccesser<TEntity> ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.BatchInsert(entityList);            
        }

        public void Update(TEntity entity)
        {
            IOrmAccesser<TEntity> ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Update(entity); 
        }

        public void Delete(TEntity entity)
        {
            IOrmAccesser<TEntity> ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Delete(entity);
        }

        public IList<TEntity> GetAll()
        {
            // Reads run within the scope's transaction, if it has one.
            IOrmAccesser<TEntity> ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
            return ormAccesser.GetAll();
        }        
    }
}
