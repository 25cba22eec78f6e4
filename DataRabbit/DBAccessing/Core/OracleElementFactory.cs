using System;
using System.Data;
using System.Data.OracleClient;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// Oracle's objects and dialect: OracleClient objects, ":" parameters, double-quoted names,
    /// the sequence behind an auto-increased column and Oracle's column types.
    /// </summary>
    public class OracleElementFactory : IDataElementFactory
    {
        private string connectionString;
        private int commandTimeoutInSecs;
        private IDBOperationLogger logger;

        public OracleElementFactory(string connStr, int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            this.connectionString = connStr;
            this.commandTimeoutInSecs = commandTimeoutInSecs;
            this.logger = logger;
        }

        public virtual IDbCommand NewCommand()
        {
            OracleCommand command = new OracleCommand();
            command.CommandTimeout = this.commandTimeoutInSecs;
            return command;
        }

        public virtual IDbConnection NewConnection(string conStr)
        {
            return new OracleConnection(conStr);
        }

        public IDbConnection NewConnection()
        {
            return this.NewConnection(this.connectionString);
        }

        public virtual IDbDataAdapter NewDataAdapter()
        {
            return new OracleDataAdapter();
        }

        public string ParameterPrefix
        {
            get { return ":"; }
        }

        /// <summary>
        /// Oracle has no identity: the clause reads currval of a sequence named autoIncreasedColumn.
        /// OrmAccesser passes the auto-increased column's name, not the name of the sequence that
        /// feeds it (CreateTable names that one SEQ_TABLE_COLUMN).
        /// </summary>
        public string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn)
        {
            return "SELECT " + autoIncreasedColumn + ".currval FROM dual";
        }

        /// <summary>
        /// The name is given with or without the ":" prefix; the parameter always has it.
        /// </summary>
        public virtual IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn)
        {
            OracleParameter para = new OracleParameter();
            para.ParameterName = paraName.StartsWith(this.ParameterPrefix) ? paraName : this.ParameterPrefix + paraName;
            if (paraType != null)
            {
                para.OracleType = (OracleType)this.ConvertToLocalDbType(paraType);
            }
            para.Value = paraValue == null ? DBNull.Value : paraValue;
            para.Direction = direction;
            if (direction != ParameterDirection.Input && (paraType == typeof(string) || paraType == typeof(byte[])))
            {
                para.Size = 4000;
            }
            if (sourceColumn != null)
            {
                para.SourceColumn = sourceColumn;
            }
            return para;
        }

        public IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction)
        {
            Type paraType = (paraValue == null || paraValue == DBNull.Value) ? null : paraValue.GetType();
            return this.NewParameter(paraName, paraValue, direction, paraType, null);
        }

        public IDbDataParameter NewParameter(ColumnSchema schema, object paraValue)
        {
            return this.NewParameter(schema.ColumnName, paraValue, ParameterDirection.Input, schema.ColumnType, schema.ColumnName);
        }

        public object ConvertToLocalDbType(Type t)
        {
            if (t.IsEnum) { return OracleType.Int32; }
            if (t == typeof(string)) { return OracleType.VarChar; }
            if (t == typeof(int)) { return OracleType.Int32; }
            if (t == typeof(long)) { return OracleType.Number; }
            if (t == typeof(short)) { return OracleType.Int16; }
            if (t == typeof(byte)) { return OracleType.Byte; }
            if (t == typeof(bool)) { return OracleType.Number; }
            if (t == typeof(decimal)) { return OracleType.Number; }
            if (t == typeof(double)) { return OracleType.Double; }
            if (t == typeof(float)) { return OracleType.Float; }
            if (t == typeof(DateTime)) { return OracleType.DateTime; }
            if (t == typeof(byte[])) { return OracleType.Raw; }
            if (t == typeof(Guid)) { return OracleType.Raw; }
            if (t == typeof(char)) { return OracleType.NChar; }
            return OracleType.VarChar;
        }

        /// <summary>
        /// The column type CreateTable writes: it adds "(1)" after bool's "number" and "(n)" after
        /// the types that are not of fixed length (string, byte[]). Whole numbers get a precision
        /// with scale 0, so that the schema reads them back as int.
        /// </summary>
        public string ConvertToLocalDbTypeString(Type t)
        {
            if (t.IsEnum || t == typeof(int)) { return "number(10)"; }
            if (t == typeof(string)) { return "varchar2"; }
            if (t == typeof(long)) { return "number(19)"; }
            if (t == typeof(short)) { return "number(5)"; }
            if (t == typeof(byte)) { return "number(3)"; }
            if (t == typeof(bool) || t == typeof(decimal)) { return "number"; }
            if (t == typeof(double) || t == typeof(float)) { return "float"; }
            if (t == typeof(DateTime)) { return "date"; }
            if (t == typeof(byte[])) { return "raw"; }
            if (t == typeof(Guid)) { return "raw(16)"; }
            if (t == typeof(char)) { return "nchar"; }
            return "varchar2(4000)";
        }

        /// <summary>
        /// Oracle keeps the names of objects created without quotes in upper case, and a quoted
        /// name must match exactly.
        /// </summary>
        public string FormatFiledSafely(string filed)
        {
            return "\"" + filed.ToUpper() + "\"";
        }

        public virtual IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans)
        {
            OracleDataAdapter adapter = new OracleDataAdapter(queryStr, (OracleConnection)conn);
            adapter.SelectCommand.Transaction = (OracleTransaction)trans;
            OracleCommandBuilder builder = new OracleCommandBuilder(adapter);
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
