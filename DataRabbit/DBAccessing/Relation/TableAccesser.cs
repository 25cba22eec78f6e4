/*
 * Gives row-level access to one named table, building SQL text from the table name plus a
 * caller-supplied where clause and running it through a CommandExcuter that shares this accesser's
 * factory and transaction. Reads return a DataSet, a single DataRow or a count. Writes go row by
 * row with parameters (Insert) or as a whole DataTable through a data adapter (CommitData).
 * Without a transaction, CommitData opens and closes its own connection.
 */
using System;
using System.Data;
using System.Data.Common;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// Reads and writes the rows of one table as DataRows.
    /// </summary>
    public class TableAccesser : BaseTransactionAccesser, ITableAccesser
    {
        private IDataElementFactory dataElementFactory;
        private ICommandExcuter commandExcuter;
        private string table;

        public TableAccesser(IDataElementFactory factory, string table, IDbTransaction trans) : base(trans)
        {
            this.dataElementFactory = factory;
            this.table = table;
            this.commandExcuter = new CommandExcuter(factory, trans);
        }

        public string TableName
        {
            get { return this.table; }
        }

        /// <summary>
        /// The factory's commit adapter writes the added, changed and deleted rows of dt.
        /// </summary>
        public void CommitData(DataTable dt)
        {
            string queryStr = "select * from " + this.table;
            IDBOperationLogger logger = this.dataElementFactory.DBOperationLogger;
            // Within a transaction the adapter must use the transaction's connection; otherwise a
            // new connection is made and owned by this call.
            IDbConnection conn = this.transaction == null ? this.dataElementFactory.NewConnection() : this.transaction.Connection;
            try
            {
                // The select is logged before any database work, so it is recorded even when
                // opening the connection fails.
                logger.LogAllAction(queryStr);
                if (this.transaction == null)
                {
                    // Opened only when this call owns the connection; a transaction's connection
                    // is used in the state it already has.
                    conn.Open();
                }
                IDbDataAdapter adapter = this.dataElementFactory.BuildAdapterForCommit(queryStr, conn, this.transaction);
                ((DbDataAdapter)adapter).Update(dt);
            }
            catch (Exception ee)
            {
                logger.LogException(ee, "CommitData", queryStr, null);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
            finally
            {
                if (this.transaction == null)
                {
                    // Only a connection opened here is closed; a transaction's connection stays
                    // open for the calls that follow.
                    conn.Close();
                }
            }
        }

        public void Delete(string where)
        {
            // where is appended as raw SQL and must carry its own WHERE keyword, e.g. "where id =
            // 3"; an empty string deletes every row, as Clear does.
            this.commandExcuter.DoCommand("delete from " + this.table + " " + where);
        }

        public void Clear()
        {
            this.commandExcuter.DoCommand("delete from " + this.table);
        }

        /// <summary>
        /// Null columns are left out, so the database fills identity columns and defaults.
        /// </summary>
        public void Insert(DataRow row)
        {
            IDbCommand command = this.dataElementFactory.NewCommand();
            string fields = "";
            string values = "";
            foreach (DataColumn column in row.Table.Columns)
            {
                if (row[column] == DBNull.Value)
                {
                    continue;
                }
                // Names come from the number of parameters added so far, so skipped null columns
                // leave no gaps: p0, p1, p2 and so on.
                string paraName = "p" + command.Parameters.Count;
                // For columns (Id null, Name "a", Age 3) this builds fields Name,Age and values p0
                // and p1, each with the factory's parameter prefix in front.
                fields = fields + (fields == "" ? "" : ",") + this.dataElementFactory.FormatFiledSafely(column.ColumnName);
                values = values + (values == "" ? "" : ",") + this.dataElementFactory.ParameterPrefix + paraName;
                command.Parameters.Add(this.dataElementFactory.NewParameter(paraName, row[column], ParameterDirection.Input));
            }
            command.CommandText = string.Format("insert into {0} ({1}) values ({2})", this.table, fields, values);
            this.commandExcuter.ExcuteCommand(command);
        }

        public DataSet Get(string where)
        {
            return this.commandExcuter.DoQuery("select * from " + this.table + " " + where);
        }

        public DataRow GetOne(string where)
        {
            // The whole matching result is read and only its first row is kept; the result is null
            // when nothing matches.
            DataTable dt = this.Get(where).Tables[0];
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        public DataTable GetEmptyTable()
        {
            return this.commandExcuter.GetEmptyTable(this.table);
        }

        public int GetRecordsCount(string where)
        {
            // count(*) comes back as some numeric type chosen by the provider; Convert.ToInt32
            // accepts int or long alike.
            return Convert.ToInt32(this.commandExcuter.DoScalar("select count(*) from " + this.table + " " + where));
        }

        public DataRow NewRow()
        {
            // Each call reads a new empty table, and the row is returned detached from it, so it
            // still has to be inserted or added by the caller.
            return this.GetEmptyTable().NewRow();
        }
    }
}
