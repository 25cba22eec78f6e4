/*
 * Declares contracts for reporting transaction state and isolation level, and for entities that
 * track their changed columns and check themselves before a query, insert, update or delete.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace DataRabbit
{
    /// <summary>
    /// IsolationLevel is System.Data.IsolationLevel.
    /// </summary>
    public interface ITransactionAccesser
    {
        /// <summary>
        /// 是否已经开始事务
        /// </summary>
        bool InTransaction { get; }

        /// <summary>
        /// 事务隔离级别
        /// </summary>
        IsolationLevel IsolationLevel { get; }
    }

    public enum DataAccessType
    {
        Query,
        Insert,
        Update,
        Delete
    }

    public interface ISmartEntity
    {
        void Clean();
        IList<string> DirtyColumnList { get; }
        bool Check(DataAccessType dataAccessType);
    }
}
