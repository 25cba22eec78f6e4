/*
 * The Oracle form of BaseDataAccesser. It supplies the Oracle schema accesser, element factory and
 * pager manager, and a connection string built from the data source and credentials. The
 * one-argument constructor uses emit mapping, no logger and no schema.
 */
using System.Data;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// The accesser of a Oracle database.
    /// </summary>
    public class OracleAccesser : BaseDataAccesser
    {
        public OracleAccesser(DataConfiguration config)
            : this(config, true, null, null)
        {
        }

        public OracleAccesser(DataConfiguration config, bool useEmit, IDBOperationLogger logger, DataBaseSchema dbSchema)
            : base(config, useEmit, logger, dbSchema)
        {
        }

        /// <summary>
        /// No schema is passed, so schema accessers are built with a null DataBaseSchema.
        /// </summary>
        public OracleAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger)
            : base(connStr, commandTimeoutInSecs, useEmit, logger, null)
        {
        }

        public override DataBaseType DataBaseType
        {
            get { return DataBaseType.Oracle; }
        }

        protected override IDataSchemaAccesser CreateSchemaAccesser(IDbTransaction trans, DataBaseSchema dbSchema)
        {
            // DataElementFactory is already set at this point, because the base class builds the
            // factory before the schema accesser. The dbSchema is passed on even when it is null.
            OracleSchemaAccesser accesser = new OracleSchemaAccesser(this.DataElementFactory, trans);
            accesser.DataBaseSchema = dbSchema;
            return accesser;
        }

        protected override IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            // connectString was set by the base initialization before this call.
            return new OracleElementFactory(this.connectString, commandTimeoutInSecs, logger);
        }

        protected override string GetConnectionString(DataConfiguration dataConfig)
        {
            // Only DataSource, UserID and Password are used; IP and DataBaseName are ignored,
            // which matches the fields Check requires for Oracle.
            return string.Format("Data Source={0};User ID={1};Password={2}", dataConfig.DataSource, dataConfig.UserID, dataConfig.Password);
        }

        protected override IPagerManager CreatePagerManager()
        {
            return new OraclePagerManager();
        }
    }
}
