/*
 * Holds a transaction opened elsewhere together with an isolation level, so derived accessers can
 * report whether they run inside a transaction. The transaction is never begun, committed or
 * disposed here; that stays with whoever passed it in.
 */
namespace DataRabbit
{
    using System.Data;

    /// <summary> 
    /// 在事务状态下的数据库访问组件基类
    /// </summary> 
    public abstract class BaseTransactionAccesser : ITransactionAccesser
    {
        protected IDbTransaction transaction = null;
        /// <summary>
        /// Stays ReadCommitted when the one-argument constructor is used. The two-argument
        /// constructor only records the given level and never applies it to the transaction.
        /// </summary>
        protected IsolationLevel isolationLevel = IsolationLevel.ReadCommitted;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="trans">已经在外部开启了的事务</param>
        public BaseTransactionAccesser(IDbTransaction trans)
        {
            this.transaction = trans;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="trans">已经在外部开启了的事务</param>
        public BaseTransactionAccesser(IDbTransaction trans,IsolationLevel isoLevel)
        {
            this.transaction = trans;
            this.isolationLevel = isoLevel;
        }

        public bool InTransaction
        {
            // A null transaction means the accesser works outside any transaction.
            get { return this.transaction != null; }
        }

        public IsolationLevel IsolationLevel
        {
            get { return this.isolationLevel; }
        }


    }

}
