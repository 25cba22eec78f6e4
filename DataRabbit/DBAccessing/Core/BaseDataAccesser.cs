internal class SwitchLookup
{
	static SwitchLookup(){}
	static internal System.Collections.Generic.Dictionary<string, int> FirstMap;
	static internal System.Collections.Generic.Dictionary<string, int> SecondMap;
	static internal System.Collections.Generic.Dictionary<string, int> ThirdMap;
}


internal class StringCodec
{
	static internal void Configure(bool flag)
	{
	}

	static internal string InvertChars(string text)
	{
		string result = "";
		for (int index = 0; index < text.Length; index++)
			result = result + (char)(255 - (byte)text[index]);
		return result;
	}

	static internal string DecodeBase64Unicode(string text)
	{
		byte[] bytes = global::System.Convert.FromBase64String(text);
		return global::System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
	}

	static internal int GetZero()
	{
		return 0;
	}

	static internal object GetNull()
	{
		return null;
	}

	static internal void DoNothing()
	{
	}
}


namespace DataRabbit.DBAccessing.Core
{
	public abstract class BaseDataAccesser : IDataAccesser
	{
		public BaseDataAccesser(DataConfiguration dataConfig, bool useEmit, IDBOperationLogger dBOperationLogger, DataRabbit.DBAccessing.Schema.DataBaseSchema dbSchema)
		{
			this.Initialize(this.GetConnectionString(dataConfig), dataConfig.CommandTimeoutInSecs, useEmit, dBOperationLogger, dbSchema);
		}

		public BaseDataAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger dBOperationLogger, DataRabbit.DBAccessing.Schema.DataBaseSchema dbSchema)
		{
			this.Initialize(connStr, commandTimeoutInSecs, useEmit, dBOperationLogger, dbSchema);
		}

		private void Initialize(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger, DataRabbit.DBAccessing.Schema.DataBaseSchema dbSchema)
		{
			this.dataBaseSchema = dbSchema;
			this.connectString = connStr;
			if (logger == null)
			{
				logger = new EmptyDBOperationLogger();
			}
			this.dataElementFactory = this.CreateDataElementFactory(commandTimeoutInSecs, logger);
			if (useEmit)
			{
				this.ormMappingContainer = new DataRabbit.DBAccessing.Mapping.ORMappingContainer(this.GetDataSchemaAccesser(null), this.dataElementFactory.ParameterPrefix);
			}
			else
			{
				this.ormMappingContainer = new DataRabbit.DBAccessing.Mapping.ReflectionORMappingContainer((DataRabbit.DBAccessing.Mapping.IDataSchemaGetter)this.GetDataSchemaAccesser(null));
			}
			this.commandCreator = new DataRabbit.DBAccessing.ORM.CommandCreator(this.dataElementFactory, this.ormMappingContainer);
		}

		public IDataElementFactory DataElementFactory
		{
			get
			{
				return this.dataElementFactory;
			}
		}

		public DataRabbit.DBAccessing.ORM.ICommandCreator CommandCreator
		{
			get
			{
				return this.commandCreator;
			}
		}

		public DataRabbit.DBAccessing.Mapping.IORMappingContainer ORMappingContainer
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

		public DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity> GetOrmAccesser<TEntity>(System.Data.IDbTransaction trans, System.Data.IsolationLevel isoLevel, string sourceTableName)
		{
			DataRabbit.DBAccessing.Schema.IDataSchemaAccesser schemaAccesser;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = this.locker);
			try
			{
				schemaAccesser = this.GetDataSchemaAccesser(null);
				if (trans != null || sourceTableName != null)
				{
					return new DataRabbit.DBAccessing.ORM.OrmAccesser<TEntity>(schemaAccesser, this.dataElementFactory, trans, isoLevel, this.commandCreator, this.ormMappingContainer, sourceTableName);
				}
				if (!this.ormAccesserCache.ContainsKey(typeof(TEntity)))
				{
					this.ormAccesserCache.Add(typeof(TEntity), new System.Collections.Generic.Dictionary<System.Data.IsolationLevel, object>());
				}
				if (this.ormAccesserCache[typeof(TEntity)].ContainsKey(isoLevel))
				{
					return (DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity>)this.ormAccesserCache[typeof(TEntity)][isoLevel];
				}
				this.ormAccesserCache[typeof(TEntity)].Add(isoLevel, new DataRabbit.DBAccessing.ORM.OrmAccesser<TEntity>(schemaAccesser, this.dataElementFactory, trans, isoLevel, this.commandCreator, this.ormMappingContainer, null));
				return (DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity>)this.ormAccesserCache[typeof(TEntity)][isoLevel];
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		public DataRabbit.DBAccessing.ORM.IEntityRelationLoader GetEntityRelationLoader(System.Data.IDbTransaction trans)
		{
			return new DataRabbit.DBAccessing.ORM.EntityRelationLoader(this, trans);
		}

		public DataRabbit.DBAccessing.Relation.IPagerManager GetPagerManager(DataRabbit.DBAccessing.Relation.PagerParameters paras)
		{
			DataRabbit.DBAccessing.Relation.IPagerManager pager = this.CreatePagerManager();
			pager.Initialize(this.dataElementFactory, paras);
			return pager;
		}

		public DataRabbit.DBAccessing.Relation.IRelationAccesser GetRelationAccesser(System.Data.IDbTransaction trans)
		{
			if (trans == null)
			{
				if (this.relationAccesser == null)
				{
					this.relationAccesser = new DataRabbit.DBAccessing.Relation.RelationAccesser(this.dataElementFactory, null);
				}
				return this.relationAccesser;
			}
			return new DataRabbit.DBAccessing.Relation.RelationAccesser(this.dataElementFactory, trans);
		}

		public DataRabbit.DBAccessing.Relation.ISPAccesser GetSPAccesser(System.Data.IDbTransaction trans)
		{
			if (trans == null)
			{
				if (this.spAccesser == null)
				{
					this.spAccesser = new DataRabbit.DBAccessing.Relation.SPAccesser(this.dataElementFactory, null);
				}
				return this.spAccesser;
			}
			return new DataRabbit.DBAccessing.Relation.SPAccesser(this.dataElementFactory, trans);
		}

		public DataRabbit.DBAccessing.Relation.ITableAccesser GetTableAccesser(string table, System.Data.IDbTransaction trans)
		{
			if (trans != null)
			{
				return new DataRabbit.DBAccessing.Relation.TableAccesser(this.dataElementFactory, table, trans);
			}
			table = table.ToUpper();
			lock (this.locker)
			{
				if (!this.tableAccesserCache.ContainsKey(table))
				{
					DataRabbit.DBAccessing.Relation.ITableAccesser tableAccesser = new DataRabbit.DBAccessing.Relation.TableAccesser(this.dataElementFactory, table, trans);
					this.tableAccesserCache.Add(table, tableAccesser);
				}
				return this.tableAccesserCache[table];
			}
		}

		public DataRabbit.DBAccessing.Relation.ITableAccesser GetTableAccesser(System.Type entityType, System.Data.IDbTransaction trans)
		{
			string tableName = ESBasic.Helpers.TypeHelper.GetClassSimpleName(entityType);
			return this.GetTableAccesser(tableName, trans);
		}

		public DataRabbit.DBAccessing.Schema.IDataSchemaAccesser GetDataSchemaAccesser(System.Data.IDbTransaction trans)
		{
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

		protected abstract DataRabbit.DBAccessing.Schema.IDataSchemaAccesser CreateSchemaAccesser(System.Data.IDbTransaction trans, DataRabbit.DBAccessing.Schema.DataBaseSchema dbSchema);
		protected abstract IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger dBExceptionFilter);
		protected abstract string GetConnectionString(DataConfiguration dataConfig);
		protected abstract DataRabbit.DBAccessing.Relation.IPagerManager CreatePagerManager();
		static BaseDataAccesser(){}
		private System.Collections.Generic.IDictionary<System.Type, System.Collections.Generic.IDictionary<System.Data.IsolationLevel, object>> ormAccesserCache = new System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.IDictionary<System.Data.IsolationLevel, object>>();
		private object locker = new object();
		private DataRabbit.DBAccessing.Relation.IRelationAccesser relationAccesser = null;
		private DataRabbit.DBAccessing.Relation.ISPAccesser spAccesser = null;
		private System.Collections.Generic.IDictionary<string, DataRabbit.DBAccessing.Relation.ITableAccesser> tableAccesserCache = new System.Collections.Generic.Dictionary<string, DataRabbit.DBAccessing.Relation.ITableAccesser>();
		private DataRabbit.DBAccessing.Schema.IDataSchemaAccesser dataSchemaAccesser = null;
		private DataRabbit.DBAccessing.Mapping.IORMappingContainer ormMappingContainer;
		private IDataElementFactory dataElementFactory;
		private DataRabbit.DBAccessing.Schema.DataBaseSchema dataBaseSchema;
		protected DataRabbit.DBAccessing.ORM.ICommandCreator commandCreator;
		protected string connectString;
	}
}


namespace DataRabbit.DBAccessing.Core
{
	public class CommandExcuter : ICommandExcuter
	{
		public CommandExcuter(IDataElementFactory factory, System.Data.IDbTransaction trans)
		{
			transaction = trans;
			dataElementFactory = factory;
			logger = factory.DBOperationLogger;
		}

		public bool InTransaction
		{
			get
			{
				return transaction != null;
			}
		}

		public void ExcuteCommand(System.Data.IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				if (transaction == null)
				{
					command.Connection = dataElementFactory.NewConnection();
					try
					{
						command.Connection.Open();
						command.ExecuteNonQuery();
					}
					finally
					{
						if (command.Connection.State == System.Data.ConnectionState.Open)
						{
							command.Connection.Close();
						}
					}
				}
				else
				{
					command.Connection = transaction.Connection;
					command.Transaction = transaction;
					command.ExecuteNonQuery();
				}
			}
			catch (System.Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGMAdQB0AGUAQwBvAG0AbQBhAG4AZAA="), command.CommandText, command.Parameters);
				throw;
			}
		}

		public System.Data.DataSet ExcuteQuery(System.Data.IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				command.Connection = transaction == null ? dataElementFactory.NewConnection() : transaction.Connection;
				command.Transaction = transaction;
				System.Data.DataSet dataSet = new System.Data.DataSet();
				System.Data.IDbDataAdapter adapter = dataElementFactory.NewDataAdapter();
				adapter.SelectCommand = command;
				adapter.Fill(dataSet);
				return dataSet;
			}
			catch (System.Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGMAdQB0AGUAUQB1AGUAcgB5AA=="), command.CommandText, command.Parameters);
				throw;
			}
		}

		public object ExecuteScalar(System.Data.IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				if (transaction == null)
				{
					command.Connection = dataElementFactory.NewConnection();
					try
					{
						command.Connection.Open();
						return command.ExecuteScalar();
					}
					finally
					{
						if (command.Connection.State == System.Data.ConnectionState.Open)
						{
							command.Connection.Close();
						}
					}
				}
				command.Connection = transaction.Connection;
				command.Transaction = transaction;
				return command.ExecuteScalar();
			}
			catch (System.Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGUAYwB1AHQAZQBTAGMAYQBsAGEAcgA="), command.CommandText, command.Parameters);
				throw;
			}
		}

		public object DoScalar(string query)
		{
			System.Data.IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = query;
			return this.ExecuteScalar(command);
		}

		public void DoCommand(string commandStr)
		{
			System.Data.IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = commandStr;
			this.ExcuteCommand(command);
		}

		public System.Data.DataSet DoQuery(string queryStr)
		{
			System.Data.IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = queryStr;
			return this.ExcuteQuery(command);
		}

		public System.Data.DataTable GetEmptyTable(string tableName)
		{
			string query = global::System.String.Format(global::StringCodec.DecodeBase64Unicode("UwBlAGwAZQBjAHQAIAAqACAAZgByAG8AbQAgAHsAMAB9ACAAdwBoAGUAcgBlACAAMQA9ADAA"), (object)tableName);
			return this.DoQuery(query).Tables[0];
		}

		static CommandExcuter(){}
		private IDataElementFactory dataElementFactory;
		private IDBOperationLogger logger;
		private System.Data.IDbTransaction transaction = null;
	}
}


namespace DataRabbit.DBAccessing.Application
{
	public class GenericBEM<TEntity>
	{
		public GenericBEM(TransactionScope scope)
		{
			transactionScope = scope;
		}

		public System.Collections.Generic.IList<TEntity> GetAll()
		{
			DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			return ((IEntityQuerist<TEntity>)accesser).GetAll();
		}

		public void Insert(TEntity entity)
		{
			DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			((IEntityModifier<TEntity>)accesser).Insert(entity);
		}

		public void Update(TEntity entity)
		{
			DataRabbit.DBAccessing.ORM.IOrmAccesser<TEntity> accesser = transactionScope.NewOrmAccesser<TEntity>();
			((IEntityModifier<TEntity>)accesser).Update(entity);
		}

		static GenericBEM(){}
		private TransactionScope transactionScope;
	}
}


namespace DataRabbit.DBAccessing.Application
{
	public class TransactionScopeFactory : System.IEquatable<TransactionScopeFactory>
	{
		public TransactionScopeFactory()
		{
		}

		public TransactionScopeFactory(DataConfiguration config)
		{
			dataConfiguration = config;
		}

		internal DataRabbit.DBAccessing.Core.IDataAccesser GetDataAccesser()
		{
			return dataAccesser;
		}

		public DataConfiguration DataConfiguration
		{
			get
			{
				return dataConfiguration;
			}
			set
			{
				dataConfiguration = value;
			}
		}

		public bool OrmUseEmit
		{
			get
			{
				return ormUseEmit;
			}
			set
			{
				ormUseEmit = value;
			}
		}

		public DataRabbit.DBAccessing.Core.IDBOperationLogger DBOperationLogger
		{
			set
			{
				dbOperationLogger = value;
			}
		}

		public bool Connectionable
		{
			get
			{
				return dataAccesser.Connectionable;
			}
		}

		public void Initialize()
		{
			DataRabbit.DBAccessing.Schema.DataBaseSchema schema = null;
			if (dataConfiguration.DataBaseSchemaFileName != null && dataConfiguration.DataBaseSchemaFileName.Trim() != "")
			{
				string path = global::System.AppDomain.CurrentDomain.BaseDirectory + global::StringCodec.DecodeBase64Unicode("XAA=") + dataConfiguration.DataBaseSchemaFileName;
				if (global::System.IO.File.Exists(path))
				{
					byte[] bytes = ESBasic.Helpers.FileHelper.ReadFileReturnBytes(path);
					schema = (DataRabbit.DBAccessing.Schema.DataBaseSchema)ESBasic.Helpers.SerializeHelper.DeserializeBytes(bytes, 0, bytes.Length);
				}
			}
			dataAccesser = DataRabbit.DBAccessing.Core.DataAccesserFactory.CreateDataAccesser(dataConfiguration, ormUseEmit, dbOperationLogger, schema);
		}

		public DataRabbit.DBAccessing.Mapping.IORMapping<TEntity> GetORMapping<TEntity>()
		{
			if (dataAccesser == null)
			{
				return null;
			}
			return dataAccesser.ORMappingContainer.GetORMapping<TEntity>();
		}

		public DataRabbit.DBAccessing.Mapping.IORMapping<TEntity> GetORMapping<TEntity>(DataRabbit.DBAccessing.Schema.DataSchema schema)
		{
			if (dataAccesser == null)
			{
				return null;
			}
			return dataAccesser.ORMappingContainer.GetORMapping<TEntity>(schema);
		}

		public TransactionScope NewTransactionScope()
		{
			return this.NewTransactionScope(false);
		}

		public TransactionScope NewTransactionScope(bool enableTrans)
		{
			return new TransactionScope(dataAccesser, enableTrans, dbOperationLogger);
		}

		public DataRabbit.DBAccessing.Mapping.IORMappingContainer GetORMappingContainer()
		{
			return dataAccesser.ORMappingContainer;
		}

		public bool Equals(TransactionScopeFactory other)
		{
			return this.DataConfiguration.DataBaseName == other.DataConfiguration.DataBaseName && this.DataConfiguration.DataBaseType == other.DataConfiguration.DataBaseType && this.DataConfiguration.IP == other.DataConfiguration.IP && this.DataConfiguration.DataSource == other.DataConfiguration.DataSource;
		}

		static TransactionScopeFactory(){}
		private DataRabbit.DBAccessing.Core.IDataAccesser dataAccesser;
		private DataConfiguration dataConfiguration;
		private bool ormUseEmit = true;
		private DataRabbit.DBAccessing.Core.IDBOperationLogger dbOperationLogger = new DataRabbit.DBAccessing.Core.EmptyDBOperationLogger();
	}
}


namespace DataRabbit.DBAccessing
{
	public abstract class BaseTransactionAccesser : ITransactionAccesser
	{
		public BaseTransactionAccesser(System.Data.IDbTransaction trans)
		{
			transaction = trans;
		}

		public BaseTransactionAccesser(System.Data.IDbTransaction trans, System.Data.IsolationLevel isoLevel)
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

		public System.Data.IsolationLevel IsolationLevel
		{
			get
			{
				return isolationLevel;
			}
		}

		static BaseTransactionAccesser(){}
		protected System.Data.IDbTransaction transaction = null;
		protected System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted;
	}
}
