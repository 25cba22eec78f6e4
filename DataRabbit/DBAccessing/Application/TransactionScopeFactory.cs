/*
 * Keeps database settings and builds one data accesser from them, then gives that accesser to
 * every transaction scope it creates. Set DataConfiguration, and OrmUseEmit and DBOperationLogger
 * if needed, before Initialize, which reads them once. Scopes, mappings and Connectionable all use
 * the accesser built then. Two factories are equal when database name, type, IP and data source
 * match.
 */
using System;
using System.IO;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Schema;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Application
{
	public class TransactionScopeFactory : IEquatable<TransactionScopeFactory>
	{
		public TransactionScopeFactory()
		{
		}

		public TransactionScopeFactory(DataConfiguration config)
		{
			dataConfiguration = config;
		}

		internal IDataAccesser GetDataAccesser()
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

		public IDBOperationLogger DBOperationLogger
		{
			set
			{
				dbOperationLogger = value;
			}
		}

		/// <summary>
		/// Needs Initialize first: until then the accesser is null, so this getter throws
		/// NullReferenceException.
		/// </summary>
		public bool Connectionable
		{
			get
			{
				return dataAccesser.Connectionable;
			}
		}

		public void Initialize()
		{
			DataBaseSchema schema = null;
			// A schema file is looked for only when a non-blank file name is set. If the file does
			// not exist, schema stays null and the accesser is built without one.
			if (dataConfiguration.DataBaseSchemaFileName != null && dataConfiguration.DataBaseSchemaFileName.Trim() != "")
			{
				// The path joins the application base directory, a decoded string and the
				// configured file name.
				string path = AppDomain.CurrentDomain.BaseDirectory + global::StringCodec.DecodeBase64Unicode("XAA=") + dataConfiguration.DataBaseSchemaFileName;
				if (File.Exists(path))
				{
					byte[] bytes = FileHelper.ReadFileReturnBytes(path);
					schema = (DataBaseSchema)SerializeHelper.DeserializeBytes(bytes, 0, bytes.Length);
				}
			}
			dataAccesser = DataAccesserFactory.CreateDataAccesser(dataConfiguration, ormUseEmit, dbOperationLogger, schema);
		}

		public IORMapping<TEntity> GetORMapping<TEntity>()
		{
			// Before Initialize there is no accesser, so this returns null instead of a mapping.
			if (dataAccesser == null)
			{
				return null;
			}
			return dataAccesser.ORMappingContainer.GetORMapping<TEntity>();
		}

		public IORMapping<TEntity> GetORMapping<TEntity>(DataSchema schema)
		{
			if (dataAccesser == null)
			{
				return null;
			}
			return dataAccesser.ORMappingContainer.GetORMapping<TEntity>(schema);
		}

		public TransactionScope NewTransactionScope()
		{
			// With no argument, the scope runs with transactions turned off.
			return this.NewTransactionScope(false);
		}

		public TransactionScope NewTransactionScope(bool enableTrans)
		{
			return new TransactionScope(dataAccesser, enableTrans, dbOperationLogger);
		}

		public IORMappingContainer GetORMappingContainer()
		{
			return dataAccesser.ORMappingContainer;
		}

		public bool Equals(TransactionScopeFactory other)
		{
			return this.DataConfiguration.DataBaseName == other.DataConfiguration.DataBaseName && this.DataConfiguration.DataBaseType == other.DataConfiguration.DataBaseType && this.DataConfiguration.IP == other.DataConfiguration.IP && this.DataConfiguration.DataSource == other.DataConfiguration.DataSource;
		}

		private IDataAccesser dataAccesser;
		private DataConfiguration dataConfiguration;
		private bool ormUseEmit = true;
		/// <summary>
		/// An empty logger is the default until another one is assigned.
		/// </summary>
		private IDBOperationLogger dbOperationLogger = new EmptyDBOperationLogger();
	}
}
