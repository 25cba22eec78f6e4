/*
 * The SQL Server form of BaseDataAccesser. It supplies the SQL Server schema accesser, element
 * factory and pager manager, and a connection string built from the server address, database name
 * and credentials. The one-argument constructor uses emit mapping, no logger and no schema.
 */
using System.Data;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// The accesser of a SQL Server database.
    /// </summary>
    public class SqlAccesser : BaseDataAccesser
    {
        public SqlAccesser(DataConfiguration config)
            : this(config, true, null, null)
        {
        }

        public SqlAccesser(DataConfiguration config, bool useEmit, IDBOperationLogger logger, DataBaseSchema dbSchema)
            : base(config, useEmit, logger, dbSchema)
        {
        }

        /// <summary>
        /// No schema is passed, so schema accessers are built with a null DataBaseSchema.
        /// </summary>
        public SqlAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger)
            : base(connStr, commandTimeoutInSecs, useEmit, logger, null)
        {
        }

        public override DataBaseType DataBaseType
        {
            get { return DataBaseType.SqlServer; }
        }

        protected override IDataSchemaAccesser CreateSchemaAccesser(IDbTransaction trans, DataBaseSchema dbSchema)
        {
            // DataElementFactory is already set at this point, because the base class builds the
            // factory before the schema accesser. The dbSchema is passed on even when it is null.
            SqlSchemaAccesser accesser = new SqlSchemaAccesser(this.DataElementFactory, trans);
            accesser.DataBaseSchema = dbSchema;
            return accesser;
        }

        protected override IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            // connectString was set by the base initialization before this call.
            return new SqlElementFactory(this.connectString, commandTimeoutInSecs, logger);
        }

        protected override string GetConnectionString(DataConfiguration dataConfig)
        {
            // IP becomes the Data Source and DataBaseName the Initial Catalog; DataSource is
            // unused. For example, server srv, database Shop, user u and password p give "Data
            // Source=srv;Initial Catalog=Shop;User ID=u;Password=p".
            return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", dataConfig.IP, dataConfig.DataBaseName, dataConfig.UserID, dataConfig.Password);
        }

        protected override IPagerManager CreatePagerManager()
        {
            return new SqlPagerManager();
        }
    }
}
