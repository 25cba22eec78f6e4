/*
 * Database-neutral core of a data accesser. A subclass supplies the connection string, element
 * factory, schema accesser and pager manager for its database, and this class builds the shared
 * pieces from them and hands out accessers. Construction sets the connection string, then creates
 * the element factory, then the mapping container over the schema accesser, and finally a
 * CommandCreator over both. Accessers requested without a transaction are created once and reused,
 * while those bound to a transaction are created new on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Core
{
	public abstract class BaseDataAccesser : IDataAccesser
	{
		public BaseDataAccesser(DataConfiguration dataConfig, bool useEmit, IDBOperationLogger dBOperationLogger, DataBaseSchema dbSchema)
		{
			// GetConnectionString is a virtual call that runs before the subclass constructor
			// body, so an override can rely only on its argument.
			this.Initialize(this.GetConnectionString(dataConfig), dataConfig.CommandTimeoutInSecs, useEmit, dBOperationLogger, dbSchema);
		}

		public BaseDataAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger dBOperationLogger, DataBaseSchema dbSchema)
		{
			this.Initialize(connStr, commandTimeoutInSecs, useEmit, dBOperationLogger, dbSchema);
		}

		private void Initialize(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger, DataBaseSchema dbSchema)
		{
			this.dataBaseSchema = dbSchema;
			// This must be set before CreateDataElementFactory, because the subclasses build their
			// factory from connectString.
			this.connectString = connStr;
			if (logger == null)
			{
				// A null logger is replaced by one that records nothing, so the factory always
				// receives a logger.
				logger = new EmptyDBOperationLogger();
			}
			// The factory must exist before the next step, because the schema accesser created
			// there reads DataElementFactory.
			this.dataElementFactory = this.CreateDataElementFactory(commandTimeoutInSecs, logger);
			// When useEmit is true, ORMappingContainer is used and also receives the factory's
			// parameter prefix; otherwise ReflectionORMappingContainer is used.
			if (useEmit)
			{
				this.ormMappingContainer = new ORMappingContainer(this.GetDataSchemaAccesser(null), this.dataElementFactory.ParameterPrefix);
			}
			else
			{
				this.ormMappingContainer = new ReflectionORMappingContainer((IDataSchemaGetter)this.GetDataSchemaAccesser(null));
			}
			this.commandCreator = new CommandCreator(this.dataElementFactory, this.ormMappingContainer);
		}

		public IDataElementFactory DataElementFactory
		{
			get
			{
				return this.dataElementFactory;
			}
		}

		public ICommandCreator CommandCreator
		{
			get
			{
				return this.commandCreator;
			}
		}

		public IORMappingContainer ORMappingContainer
		{
			get
			{
				return this.ormMappingContainer;
			}
		}

		public bool Connectionable
		{
			get
			{
				// Listing the table names through the shared schema accesser serves as the
				// connection test. Any exception means the database is not connectable.
				try
				{
					this.GetDataSchemaAccesser(null).GetTableNames();
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		public IOrmAccesser<TEntity> GetOrmAccesser<TEntity>(IDbTransaction trans, IsolationLevel isoLevel, string sourceTableName)
		{
			// A single lock guards ormAccesserCache and tableAccesserCache.
			lock (this.locker)
			{
				IDataSchemaAccesser schemaAccesser = this.GetDataSchemaAccesser(null);
				// Accessers bound to a transaction or to a named source table are never cached,
				// because the cache key holds only the entity type and the isolation level.
				if (trans != null || sourceTableName != null)
				{
					return new OrmAccesser<TEntity>(schemaAccesser, this.dataElementFactory, trans, isoLevel, this.commandCreator, this.ormMappingContainer, sourceTableName);
				}
				// The cache has two levels, entity type and then isolation level. For example,
				// Order at ReadCommitted and Order at Serializable get two separate accessers, and
				// a later call for either one returns the same instance.
				if (!this.ormAccesserCache.ContainsKey(typeof(TEntity)))
				{
					this.ormAccesserCache.Add(typeof(TEntity), new Dictionary<IsolationLevel, object>());
				}
				if (this.ormAccesserCache[typeof(TEntity)].ContainsKey(isoLevel))
				{
					return (IOrmAccesser<TEntity>)this.ormAccesserCache[typeof(TEntity)][isoLevel];
				}
				this.ormAccesserCache[typeof(TEntity)].Add(isoLevel, new OrmAccesser<TEntity>(schemaAccesser, this.dataElementFactory, trans, isoLevel, this.commandCreator, this.ormMappingContainer, null));
				return (IOrmAccesser<TEntity>)this.ormAccesserCache[typeof(TEntity)][isoLevel];
			}
		}

		public IEntityRelationLoader GetEntityRelationLoader(IDbTransaction trans)
		{
			return new EntityRelationLoader(this, trans);
		}

		public IPagerManager GetPagerManager(PagerParameters paras)
		{
			IPagerManager pager = this.CreatePagerManager();
			pager.Initialize(this.dataElementFactory, paras);
			return pager;
		}

		public IRelationAccesser GetRelationAccesser(IDbTransaction trans)
		{
			if (trans == null)
			{
				// The accesser is created on first use and then shared by every caller that has no
				// transaction.
				if (this.relationAccesser == null)
				{
					this.relationAccesser = new RelationAccesser(this.dataElementFactory, null);
				}
				return this.relationAccesser;
			}
			return new RelationAccesser(this.dataElementFactory, trans);
		}

		public ISPAccesser GetSPAccesser(IDbTransaction trans)
		{
			if (trans == null)
			{
				// The accesser is created on first use and then shared by every caller that has no
				// transaction.
				if (this.spAccesser == null)
				{
					this.spAccesser = new SPAccesser(this.dataElementFactory, null);
				}
				return this.spAccesser;
			}
			return new SPAccesser(this.dataElementFactory, trans);
		}

		public ITableAccesser GetTableAccesser(string table, IDbTransaction trans)
		{
			// An accesser bound to a transaction is created new and kept out of the cache.
			if (trans != null)
			{
				return new TableAccesser(this.dataElementFactory, table, trans);
			}
			// Upper-casing makes the cache key ignore case, so "Order" and "ORDER" share one
			// accesser, which is built with the upper-cased name.
			table = table.ToUpper();
			lock (this.locker)
			{
				if (!this.tableAccesserCache.ContainsKey(table))
				{
					ITableAccesser tableAccesser = new TableAccesser(this.dataElementFactory, table, trans);
					this.tableAccesserCache.Add(table, tableAccesser);
				}
				return this.tableAccesserCache[table];
			}
		}

		public ITableAccesser GetTableAccesser(Type entityType, IDbTransaction trans)
		{
			// The class name from TypeHelper.GetClassSimpleName is used as the table name.
			string tableName = TypeHelper.GetClassSimpleName(entityType);
			return this.GetTableAccesser(tableName, trans);
		}

		public IDataSchemaAccesser GetDataSchemaAccesser(IDbTransaction trans)
		{
			// A transaction gets its own new schema accesser. Without one, the shared instance is
			// used, which is the same one the mapping container was built on.
			if (trans != null)
			{
				return this.CreateSchemaAccesser(trans, this.dataBaseSchema);
			}
			if (this.dataSchemaAccesser == null)
			{
				this.dataSchemaAccesser = this.CreateSchemaAccesser(null, this.dataBaseSchema);
			}
			return this.dataSchemaAccesser;
		}

		public abstract DataBaseType DataBaseType { get; }

		protected abstract IDataSchemaAccesser CreateSchemaAccesser(IDbTransaction trans, DataBaseSchema dbSchema);
		protected abstract IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger dBExceptionFilter);
		protected abstract string GetConnectionString(DataConfiguration dataConfig);
		protected abstract IPagerManager CreatePagerManager();
		/// <summary>
		/// Maps entity type, then isolation level, to an OrmAccesser. Values are stored as object
		/// because the type argument differs per entry, and they are cast back to
		/// IOrmAccesser&lt;TEntity&gt; when read.
		/// </summary>
		private IDictionary<Type, IDictionary<IsolationLevel, object>> ormAccesserCache = new Dictionary<Type, IDictionary<IsolationLevel, object>>();
		private object locker = new object();
		private IRelationAccesser relationAccesser = null;
		private ISPAccesser spAccesser = null;
		/// <summary>
		/// Keyed by the upper-cased table name, and holds only accessers without a transaction.
		/// </summary>
		private IDictionary<string, ITableAccesser> tableAccesserCache = new Dictionary<string, ITableAccesser>();
		private IDataSchemaAccesser dataSchemaAccesser = null;
		private IORMappingContainer ormMappingContainer;
		private IDataElementFactory dataElementFactory;
		private DataBaseSchema dataBaseSchema;
		protected ICommandCreator commandCreator;
		protected string connectString;
	}
}
