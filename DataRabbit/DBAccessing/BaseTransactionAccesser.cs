/*
 * Base for accessers that may work inside a database transaction. It keeps the transaction passed
 * to its constructor and an isolation level, which is ReadCommitted unless the second constructor
 * supplies another.
 */
using System.Data;

namespace DataRabbit.DBAccessing
{
	public abstract class BaseTransactionAccesser : ITransactionAccesser
	{
		public BaseTransactionAccesser(IDbTransaction trans)
		{
			transaction = trans;
		}

		public BaseTransactionAccesser(IDbTransaction trans, IsolationLevel isoLevel)
		{
			transaction = trans;
			isolationLevel = isoLevel;
		}

		public bool InTransaction
		{
			get
			{
				return transaction != null;
			}
		}

		public IsolationLevel IsolationLevel
		{
			get
			{
				return isolationLevel;
			}
		}

		protected IDbTransaction transaction = null;
		protected IsolationLevel isolationLevel = IsolationLevel.ReadCommitted;
	}
}
