// Stands in for SqlCommand / OracleCommand and their data readers: the command translates its
// text through the connection's dialect just before running it on SQLite, runs stored procedures
// (see StoredProcedures), and its reader gives values the .NET types the real server gives.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace DataRabbit.Stubs
{
    public sealed class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();
        private StandInConnection connection;
        private StandInTransaction transaction;
        private string commandText;
        private int commandTimeout;
        private CommandType commandType;
        private UpdateRowSource updatedRowSource;
        private bool designTimeVisible;

        public StandInCommand() { CommandTimeout = 30; CommandType = CommandType.Text; UpdatedRowSource = UpdateRowSource.Both; }

        public override string CommandText { get { return commandText; } set { commandText = value; } }
        public override int CommandTimeout { get { return commandTimeout; } set { commandTimeout = value; } }
        public override CommandType CommandType { get { return commandType; } set { commandType = value; } }
        public override UpdateRowSource UpdatedRowSource { get { return updatedRowSource; } set { updatedRowSource = value; } }
        public override bool DesignTimeVisible { get { return designTimeVisible; } set { designTimeVisible = value; } }
        protected override DbConnection DbConnection { get { return connection; } set { connection = (StandInConnection)value; } }
        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (StandInTransaction)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbParameter CreateDbParameter() { return new StandInParameter(); }
        /// <summary>
        /// Cancel does nothing in this stub, whereas SqlCommand.Cancel tries to stop a command that
        /// is running on the server.
        /// </summary>
        public override void Cancel() { }
        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare builds a prepared version of the
        /// command on the server.
        /// </summary>
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                int affected;
                StoredProcedures.Execute(Context(), CommandText, Parameters, out affected);
                return affected;
            }
            // When the translated text is empty or blank, including a null CommandText, this stub
            // returns -1 and runs nothing, whereas SqlCommand throws InvalidOperationException
            // when CommandText is not set.
            using (SqliteCommand c = Translate()) return c == null ? -1 : c.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader r = ExecuteDbDataReader(CommandBehavior.Default))
                return r.FieldCount > 0 && r.Read() ? r.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DbDataReader result;
            if (CommandType == CommandType.StoredProcedure)
            {
                int affected;
                DataTable table = StoredProcedures.Execute(Context(), CommandText, Parameters, out affected);
                result = (table ?? new DataTable()).CreateDataReader();
            }
            else
            {
                SqliteCommand c = Translate();
                if (c != null) return new StandInDataReader(c.ExecuteReader(behavior), connection.Dialect, c);
                result = new DataTable().CreateDataReader();
            }
            // With CloseConnection the connection is closed here at once, before the caller reads
            // the in-memory reader, whereas SqlCommand closes it only when the returned reader is
            // closed.
            if ((behavior & CommandBehavior.CloseConnection) != 0) connection.Close();
            return result;
        }

        private StandInContext Context()
        {
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open connection.");
            return new StandInContext(connection, transaction == null ? null : transaction.Inner);
        }

        /// <summary>A SQLite command for the translated text and this command's parameters (the
        /// caller disposes it); null when nothing is left to run.</summary>
        private SqliteCommand Translate()
        {
            StandInContext context = Context();
            string sql = connection.Dialect.Translate(CommandText ?? "", context);
            if (string.IsNullOrEmpty(sql) || sql.Trim() == "") return null;
            SqliteCommand c = context.Command(sql);
            c.CommandTimeout = CommandTimeout;
            // Return-value parameters are dropped, and output parameters are sent as DBNull and
            // never filled in after the run, whereas SqlCommand writes the output and return
            // values back into those parameters.
            foreach (DbParameter p in parameters)
                if (p.Direction != ParameterDirection.ReturnValue)
                    c.Parameters.Add(new SqliteParameter(p.ParameterName, p.Direction == ParameterDirection.Output || p.Value == null ? DBNull.Value : p.Value));
            return c;
        }
    }

    /// <summary>A SQLite reader whose columns of the declared types that the dialect names come
    /// back as the real server's .NET types (SQL Server: integer -> Int32, smallmoney -> Decimal...).</summary>
    public sealed class StandInDataReader : DbDataReader
    {
        private readonly DbDataReader inner;
        private readonly StandInDialect dialect;
        private readonly IDisposable command;
        private Type[] fixes;

        /// <summary>Wraps a reader; <paramref name="command"/> (may be null) is disposed with it.</summary>
        public StandInDataReader(DbDataReader inner, StandInDialect dialect, IDisposable command)
        {
            this.inner = inner;
            this.dialect = dialect;
            this.command = command;
            Map();
        }

        private void Map()
        {
            fixes = new Type[inner.FieldCount];
            for (int i = 0; i < fixes.Length; i++)
            {
                string declared = inner.GetDataTypeName(i);
                if (!string.IsNullOrEmpty(declared)) fixes[i] = dialect.FieldTypeFor(declared);
            }
        }

        public override object GetValue(int i)
        {
            object v = inner.GetValue(i);
            Type f = fixes[i];
            return f == null || v is DBNull || v.GetType() == f ? v : Convert.ChangeType(v, f, CultureInfo.InvariantCulture);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override Type GetFieldType(int i) { return fixes[i] ?? inner.GetFieldType(i); }

        public override DataTable GetSchemaTable()
        {
            DataTable t = inner.GetSchemaTable();
            if (t != null && t.Columns.Contains("DataType") && t.Columns.Contains("ColumnOrdinal"))
            {
                t.Columns["DataType"].ReadOnly = false;
                foreach (DataRow row in t.Rows)
                {
                    int i = Convert.ToInt32(row["ColumnOrdinal"]);
                    if (i >= 0 && i < fixes.Length && fixes[i] != null) row["DataType"] = fixes[i];
                }
            }
            return t;
        }

        public override bool NextResult()
        {
            bool more = inner.NextResult();
            if (more) Map();
            return more;
        }

        public override bool Read() { return inner.Read(); }
        public override void Close() { inner.Close(); if (command != null) command.Dispose(); }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
        public override int Depth { get { return inner.Depth; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override string GetName(int i) { return inner.GetName(i); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
        public override bool IsDBNull(int i) { return inner.IsDBNull(i); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        /// <summary>
        /// These getters convert whatever GetValue gives through Convert, so an Int64 or a numeric
        /// string can come back from GetInt32, whereas SqlDataReader's typed getters do no
        /// conversion and throw InvalidCastException when the column has another type.
        /// </summary>
        public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
        public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
        public override DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i), CultureInfo.InvariantCulture); }
        public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
        public override Guid GetGuid(int i) { object v = GetValue(i); return v is Guid ? (Guid)v : new Guid(v.ToString()); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
        public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
        public override string GetString(int i) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(i, offset, buffer, bufferOffset, length); }
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(i, offset, buffer, bufferOffset, length); }
    }
}
