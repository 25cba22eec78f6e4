/*
 * Wraps one unit of database work: every accesser it hands out gets the scope's transaction, or
 * null when the scope was made without one. A transactional scope opens its connection in the
 * constructor and keeps it open until Commit or Rollback closes it. Names of tables reached
 * through ORM and table accessers are collected for an optional logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Schema;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Mapping;

namespace DataRabbit.DBAccessing.Application
{
    /// <summary>
    /// 支持事务的数据访问域。必须Dispose.
    /// 自动回滚未提交的事务；可重复提交和回滚。
    /// </summary>
    public class TransactionScope : IDisposable
    {
        private IDataAccesser dataAccesser;
        private IDbTransaction transaction;
        protected IDbConnection connection;          

        public TransactionScope(IDataAccesser accesser)
            :this(accesser,false)
        {
            
        }

        public TransactionScope(IDataAccesser accesser, bool enableTransaction)
        {
            dataAccesser = accesser;
            // Without a transaction no connection is opened here, and accessers receive a null
            // transaction.
            if (enableTransaction)
            {
                this.connection = dataAccesser.DataElementFactory.NewConnection();
                connection.Open();
                transaction = connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Told which tables this scope's work touched (LogBusinessOrder).
        /// </summary>
        private IDBOperationLogger logger;

        /// <summary>
        /// The tables of the ORM and table accessers handed out, each once, in the order first met.
        /// </summary>
        private IList<string> tableList = new List<string>();

        public TransactionScope(IDataAccesser accesser, bool enableTransaction, IDBOperationLogger logger)
            : this(accesser, enableTransaction)
        {
            this.logger = logger;
        }

        private bool committed = false;
        public bool TransactionEnabled
        {
            get
            {
                // Fixed at construction, and it stays true after Commit because the transaction
                // field is never cleared.
                return transaction != null;
            }
        }

        public void Commit()
        {
            if (transaction == null)
            {
                // A scope without a transaction has nothing to commit, so the call does nothing
                // and committed stays false.
                return;
            }

            transaction.Commit();
            // Closing here is what lets a later Rollback, such as the one from Dispose, return
            // early at the closed-state check.
            connection.Close();

            committed = true;
        }

        /// <summary>
        /// 显式执行Rollback，是长事发生异常为了数据一致性考虑的。即：事务内操作出现异常。
        /// </summary>
        public void Rollback()
        {
            if (transaction == null)
            {
                return;
            }

            // A closed connection means Commit or an earlier Rollback has already ended the work,
            // so repeated calls do nothing.
            if (connection.State == ConnectionState.Closed)
            {
                return;
            }

            if (!committed)
            {
                transaction.Rollback();
            }            

            connection.Close();                        
        }

        /// <summary>
        /// 释放事务时，Dispose方法会主动执行自动回滚机制。
        /// </summary>
        public void Dispose()
        {
            // Any scope left without a Commit is rolled back here, so callers must Commit before
            // the using block ends or their changes are lost. Only work that stays (committed, or
            // done without a transaction) goes to the logger.
            if (this.logger != null && (this.transaction == null || this.committed))
            {
                this.logger.LogBusinessOrder(this.tableList);
            }
            // Runs after logging; for a committed scope the connection is already closed, so this
            // returns without rolling back.
            this.Rollback();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The accessers from NewRelationAccesser, NewSPAccesser, NewEntityRelationLoader and
        /// NewDataSchemaAccesser add nothing to the table list, so the logger never hears of their
        /// work.
        /// </summary>
        public IRelationAccesser NewRelationAccesser()
        {
            return dataAccesser.GetRelationAccesser(this.transaction);
        }

        public IOrmAccesser<TEntity> NewOrmAccesser<TEntity>()
        {
            // The default isolation level passed on is ReadCommitted.
            return this.NewOrmAccesser<TEntity>(IsolationLevel.ReadCommitted);
        }

        public IOrmAccesser<TEntity> NewOrmAccesser<TEntity>(IsolationLevel isoLevel)
        {
            IOrmAccesser<TEntity> accesser = dataAccesser.GetOrmAccesser<TEntity>(this.transaction, isoLevel, null);
            // The table is recorded only after the accesser is built, so a failing GetOrmAccesser
            // adds no table.
            this.AddTable(accesser.TableName);
            return accesser;
        }

        public ISPAccesser NewSPAccesser()
        {
            return dataAccesser.GetSPAccesser(this.transaction);
        }

        public ITableAccesser NewTableAccesser(string table)
        {
            this.AddTable(table);
            return dataAccesser.GetTableAccesser(table, this.transaction);
        }

        private void AddTable(string table)
        {
            // The Contains check keeps one entry per table; for example, two ORM accessers on the
            // same table leave a single name.
            if (!this.tableList.Contains(table))
            {
                this.tableList.Add(table);
            }
        }

        public IEntityRelationLoader NewEntityRelationLoader()
        {
            return dataAccesser.GetEntityRelationLoader(this.transaction);
        }

        public IDataSchemaAccesser NewDataSchemaAccesser()
        {
            return dataAccesser.GetDataSchemaAccesser(transaction);
        }
    }    
}
