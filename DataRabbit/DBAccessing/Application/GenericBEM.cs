/*
 * Runs reads and writes for one entity type through the scope passed in at construction, making a
 * new ORM accesser on each call. Commit and rollback stay with whoever owns the scope.
 */
using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;

namespace DataRabbit.DBAccessing.Application
{
	public class GenericBEM<TEntity>
	{
		public GenericBEM(TransactionScope scope)
		{
			transactionScope = scope;
		}

		public IList<TEntity> GetAll()
		{
			IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			// The accesser is cast to its query interface; if it does not implement that
			// interface, the cast throws InvalidCastException.
			return ((IEntityQuerist<TEntity>)accesser).GetAll();
		}

		public void Insert(TEntity entity)
		{
			IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			((IEntityModifier<TEntity>)accesser).Insert(entity);
		}

		public void Update(TEntity entity)
		{
			IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			((IEntityModifier<TEntity>)accesser).Update(entity);
		}

		private TransactionScope transactionScope;
	}
}
