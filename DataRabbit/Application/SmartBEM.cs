/*
 * Gives one entity type its ORM operations inside a TransactionScope: the constructor asks the
 * scope for a single IOrmAccesser, and every IOrmAccesser member then passes its arguments to that
 * accesser and returns its result as is. Because the scope creates the accesser, the accesser is
 * given the scope's transaction (or null when transactions are off), and the entity's table is
 * added to the scope's table list. All work done through this object is therefore committed,
 * rolled back and logged together with the scope. This class neither commits nor disposes the
 * scope; its owner must do both.
 */
using System.Data;
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Application;

namespace DataRabbit.Application
{
    /// <summary>
    /// Thin wrapper that sends every IOrmAccesser call to a single accesser created from the given
    /// scope.
    /// </summary>
    public class SmartBEM<TEntity>:ISmartBEM<TEntity>, IOrmAccesser<TEntity>, ITransactionAccesser
    {
        /// <summary>
        /// Not owned here: the caller that created the scope commits and disposes it, and this
        /// wrapper only reads it.
        /// </summary>
        private TransactionScope transactionScope;
        private IOrmAccesser<TEntity> ormAccesser;

        /// <summary>
        /// A null scope fails with a NullReferenceException at the NewOrmAccesser call. Just
        /// building the wrapper adds the entity's table to the scope's table list. A scope with a
        /// logger then reports that table on Dispose even if no method here is ever called, as long
        /// as the scope was committed or has no transaction.
        /// </summary>
        public SmartBEM(TransactionScope scope)
        {
            // Kept so that subclasses can get the same scope through the protected
            // TransactionScope property.
            this.transactionScope = scope;
            // The accesser is built once here, so it keeps the transaction the scope had at
            // construction time. Scopes never replace their transaction, so this stays consistent.
            this.ormAccesser = transactionScope.NewOrmAccesser<TEntity>();
        }

        public string TableName
        {
            get { return ormAccesser.TableName; }
        }

        /// <summary>
        /// Comes from the accesser, so it is true only when the wrapped scope was created with a
        /// transaction.
        /// </summary>
        public bool InTransaction
        {
            get
            {
                return this.ormAccesser.InTransaction;
            }
        }
        
        /// <summary>
        /// Lets subclasses create other accessers that share the same transaction.
        /// </summary>
        protected TransactionScope TransactionScope
        {
            get
            {
                return transactionScope;
            }
        }

        #region IOrmAccesser<TEntity> Members

        /// <summary>
        /// In a transactional scope, writes made here last only if the scope's Commit is called;
        /// disposing the scope without it rolls them back.
        /// </summary>
        public void Insert(TEntity entity)
        {
            this.ormAccesser.Insert(entity);
        }

        public void BatchInsert(IList<TEntity> entityList)
        {
            this.ormAccesser.BatchInsert(entityList);       
        }    

        public void Update(TEntity entity)
        {
            this.ormAccesser.Update(entity);           
        }

        /// <summary>
        /// Updates only the given columns on every row that matches all the filters.
        /// </summary>
        public void Update(IList<ColumnItem> columnItems, params Filter[] conditions)
        {
            this.ormAccesser.Update(columnItems, conditions);
        }

        public void Update(ColumnItem columnItem, params Filter[] conditions)
        {
            this.ormAccesser.Update(columnItem, conditions);
        }

        public void Update(IList<ColumnItem> columnItems, IFilterTree conditionTree)
        {
            this.ormAccesser.Update(columnItems, conditionTree);
        }
        
        /// <summary>
        /// Deletes by condition.
        /// </summary>
        public void Delete(params Filter[] conditions)
        {            
            this.ormAccesser.Delete(conditions);
        }

        public void Delete(TEntity entity)
        {
            this.ormAccesser.Delete(entity);
        }

        /// <summary>
        /// Deletes every row matched by the condition tree.
        /// </summary>
        public void Delete(IFilterTree conditionTree)
        {
            this.ormAccesser.Delete(conditionTree);
        }

        public bool IsEntityExistInDB(TEntity entity)
        {
            return this.ormAccesser.IsEntityExistInDB(entity);
        }

        /// <summary>
        /// Reports whatever the accesser holds. The constructor asked for ReadCommitted through the
        /// one-argument NewOrmAccesser overload.
        /// </summary>
        public IsolationLevel IsolationLevel
        {
            get { return this.ormAccesser.IsolationLevel; }
        }

        public object GetMaxField(string fieldName)
        {
            return this.ormAccesser.GetMaxField(fieldName);
        }

        public object GetMaxField(string fieldName, params Filter[] conditions)
        {
            return this.ormAccesser.GetMaxField(fieldName, conditions);
        }

        public object GetMaxField(string fieldName, IFilterTree conditionTree)
        {
            return this.ormAccesser.GetMaxField(fieldName, conditionTree);
        }

        public T GetAggregateValue<T>(AggregateQueryType aggregateType, string column, params Filter[] conditions)
        {
            return this.ormAccesser.GetAggregateValue<T>(aggregateType, column, conditions);
        }

        public IList<T> GetDistinctList<T>(string column, params Filter[] conditions)
        {
            return this.ormAccesser.GetDistinctList<T>(column, conditions);
        }

        /// <summary>
        /// Paging rules, including whether pageIndex starts at zero, belong entirely to the
        /// accesser. totalCount is set by it and handed back unchanged.
        /// </summary>
        public TEntity[] GetPage(int pageSize, int pageIndex, string orderField, bool ascending, out int totalCount, params Filter[] conditions)
        {
            return this.ormAccesser.GetPage(pageSize, pageIndex, orderField, ascending, out totalCount, conditions);
        }

        public TEntity GetOne(params Filter[] conditions)
        {
            return this.ormAccesser.GetOne(conditions);
        }
        
        public TEntity GetOne(IFilterTree conditionTree)
        {
            return this.ormAccesser.GetOne(conditionTree);
        }
        
        public IList<TEntity> GetMuch(params Filter[] conditions)
        {
            return this.ormAccesser.GetMuch(conditions);
        }


        public IList<TEntity> GetMuch(IFilterTree tree)
        {
            return this.ormAccesser.GetMuch(tree);
        }

        /// <summary>
        /// Pair with LoadBlob to fill in the blob columns of one entity later.
        /// </summary>
        public IList<TEntity> GetMuchWithoutBlob(IFilterTree conditionTree)
        {
            return this.ormAccesser.GetMuchWithoutBlob(conditionTree);
        }

        public void LoadBlob(TEntity entity)
        {
            this.ormAccesser.LoadBlob(entity);
        }

        public IList<TEntity> GetAll()
        {
            return this.ormAccesser.GetAll();
        }

        public DataSet GetDataSet(IFilterTree conditionTree, params string[] columns)
        {
            return this.ormAccesser.GetDataSet(conditionTree, columns);
        }

        public DataSet GetDataSet(params Filter[] conditions)
        {
            return this.ormAccesser.GetDataSet(conditions);
        }

        /// <summary>
        /// Only this entity's table is recorded in the scope. Related tables reached through
        /// GetParent, GetForeigner or GetChildList are not added, so the scope's logger does not
        /// see them.
        /// </summary>
        public ParentType GetParent<ParentType>(TEntity entity)
        {
            return this.ormAccesser.GetParent<ParentType>(entity);
        }

        public ForeignerType GetForeigner<ForeignerType>(TEntity entity, string fkeyName)
        {
            return this.ormAccesser.GetForeigner<ForeignerType>(entity, fkeyName);
        }
        
        public IList<ChildType> GetChildList<ChildType>(TEntity entity)            
        {
            return this.ormAccesser.GetChildList<ChildType>(entity);
        }

        public DataSet GetChildDataSet<ChildType>(TEntity entity)
        {
            return this.ormAccesser.GetChildDataSet<ChildType>(entity);
        }
        #endregion
    }
}
