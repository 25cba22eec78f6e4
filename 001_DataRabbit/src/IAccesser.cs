using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace DataRabbit
{
    /// <summary>
    /// Within this namespace, IsolationLevel resolves to the enum below, not to
    /// System.Data.IsolationLevel.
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

    /// <summary>
    /// 隔离级别
    /// </summary>
    public enum IsolationLevel
    {       
        /// <summary>
        /// Declared without explicit values, so the members run from 0 to 3 in this order.
        /// </summary>
        ReadUncommitted,//可能会出现脏读、不可重复读和幻影读
        ReadCommitted,//不允许脏读，但可能会出现不可重复读和幻影读   
        RepeatableRead,//不允许脏读和不可重复读，但是可能会出现幻象读(范围内的行可以新添加行)        
        Serializable//范围内不可修改//只读      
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
