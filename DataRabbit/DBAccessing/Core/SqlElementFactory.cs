/*
 * Produces SqlClient connections, commands, adapters and parameters for the SQL Server accesser,
 * and maps .NET types to SQL Server types. Every command gets the configured timeout, and the
 * parameterless NewConnection uses the stored connection string. CommandCreator uses its prefix,
 * name quoting and identity clause to write statements.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// SQL Server's objects and dialect: SqlClient objects, "@" parameters, bracketed names,
    /// SCOPE_IDENTITY and SQL Server's column types.
    /// </summary>
    public class SqlElementFactory : IDataElementFactory
    {
        private string connectionString;
        private int commandTimeoutInSecs;
        private IDBOperationLogger logger;

        public SqlElementFactory(string connStr, int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            this.connectionString = connStr;
            this.commandTimeoutInSecs = commandTimeoutInSecs;
            this.logger = logger;
        }

        public virtual IDbCommand NewCommand()
        {
            SqlCommand command = new SqlCommand();
            // SqlCommand treats a timeout of 0 as no limit.
            command.CommandTimeout = this.commandTimeoutInSecs;
            return command;
        }

        public virtual IDbConnection NewConnection(string conStr)
        {
            return new SqlConnection(conStr);
        }

        public IDbConnection NewConnection()
        {
            return this.NewConnection(this.connectionString);
        }

        public virtual IDbDataAdapter NewDataAdapter()
        {
            return new SqlDataAdapter();
        }

        public string ParameterPrefix
        {
            get { return "@"; }
        }

        public string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn)
        {
            // The column argument is ignored. SCOPE_IDENTITY returns the last identity value
            // inserted in the current scope, so it has to run in the same batch as the insert.
            return "SELECT SCOPE_IDENTITY()";
        }

        /// <summary>
        /// The name is given with or without the "@" prefix; the parameter always has it.
        /// </summary>
        public virtual IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn)
        {
            SqlParameter para = new SqlParameter();
            // For example, both "Id" and "@Id" become "@Id".
            para.ParameterName = paraName.StartsWith(this.ParameterPrefix) ? paraName : this.ParameterPrefix + paraName;
            if (paraType != null)
            {
                // When paraType is null, SqlDbType is left for SqlClient to infer from the value.
                para.SqlDbType = (SqlDbType)this.ConvertToLocalDbType(paraType);
            }
            // A null value becomes DBNull.Value, because ADO.NET treats a parameter whose Value is
            // null as not supplied.
            para.Value = paraValue == null ? DBNull.Value : paraValue;
            para.Direction = direction;
            // Output and return values of type string or byte[] need a size, and -1 means max, so
            // the returned value is not cut short.
            if (direction != ParameterDirection.Input && (paraType == typeof(string) || paraType == typeof(byte[])))
            {
                para.Size = -1;
            }
            if (sourceColumn != null)
            {
                para.SourceColumn = sourceColumn;
            }
            return para;
        }

        public IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction)
        {
            // The type is taken from the value. A null or DBNull value gives no type, so the SQL
            // type is left to SqlClient.
            Type paraType = (paraValue == null || paraValue == DBNull.Value) ? null : paraValue.GetType();
            return this.NewParameter(paraName, paraValue, direction, paraType, null);
        }

        public IDbDataParameter NewParameter(ColumnSchema schema, object paraValue)
        {
            // The column name serves as both the parameter name (with the prefix) and the
            // SourceColumn, so an adapter can fill the parameter from a DataRow.
            return this.NewParameter(schema.ColumnName, paraValue, ParameterDirection.Input, schema.ColumnType, schema.ColumnName);
        }

        public object ConvertToLocalDbType(Type t)
        {
            // Enums are checked first and become Int whatever their underlying type. Any type not
            // listed falls back to Variant.
            if (t.IsEnum) { return SqlDbType.Int; }
            if (t == typeof(string)) { return SqlDbType.NVarChar; }
            if (t == typeof(int)) { return SqlDbType.Int; }
            if (t == typeof(long)) { return SqlDbType.BigInt; }
            if (t == typeof(short)) { return SqlDbType.SmallInt; }
            if (t == typeof(byte)) { return SqlDbType.TinyInt; }
            if (t == typeof(bool)) { return SqlDbType.Bit; }
            if (t == typeof(decimal)) { return SqlDbType.Decimal; }
            if (t == typeof(double)) { return SqlDbType.Float; }
            if (t == typeof(float)) { return SqlDbType.Real; }
            if (t == typeof(DateTime)) { return SqlDbType.DateTime; }
            if (t == typeof(byte[])) { return SqlDbType.VarBinary; }
            if (t == typeof(Guid)) { return SqlDbType.UniqueIdentifier; }
            if (t == typeof(char)) { return SqlDbType.NChar; }
            return SqlDbType.Variant;
        }

        public string ConvertToLocalDbTypeString(Type t)
        {
            SqlDbType dbType = (SqlDbType)this.ConvertToLocalDbType(t);
            if (dbType == SqlDbType.Decimal)
            {
                // A plain decimal is decimal(18,0) to SQL Server, which drops the fraction.
                return "decimal(18,4)";
            }
            // Other types give their lower-cased SqlDbType name: string gives "nvarchar" and Guid
            // gives "uniqueidentifier". Variant becomes "sql_variant", the SQL Server type name.
            return dbType == SqlDbType.Variant ? "sql_variant" : dbType.ToString().ToLower();
        }

        public string FormatFiledSafely(string filed)
        {
            // The brackets let reserved words and names containing spaces be used as table and
            // column names.
            return "[" + filed + "]";
        }

        public virtual IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans)
        {
            // The transaction is set on the select command before SqlCommandBuilder derives the
            // insert, update and delete commands from it. The builder needs the select to return a
            // primary key or a unique column.
            SqlDataAdapter adapter = new SqlDataAdapter(queryStr, (SqlConnection)conn);
            adapter.SelectCommand.Transaction = (SqlTransaction)trans;
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            adapter.InsertCommand = builder.GetInsertCommand();
            adapter.UpdateCommand = builder.GetUpdateCommand();
            adapter.DeleteCommand = builder.GetDeleteCommand();
            return adapter;
        }

        public IDBOperationLogger DBOperationLogger
        {
            get { return this.logger; }
        }
    }
}
