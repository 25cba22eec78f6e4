// Stands in for SqlDataAdapter / OracleDataAdapter and SqlCommandBuilder: an adapter over the
// stand-in commands, and a builder that writes the INSERT / UPDATE / DELETE commands that
// DataAdapter.Update needs for a "select ... from <one table>" select command.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Mono.Data.Sqlite;

namespace DataRabbit.Stubs
{
    public sealed class StandInDataAdapter : DbDataAdapter
    {
        public StandInDataAdapter() { }
        public StandInDataAdapter(StandInCommand selectCommand) { SelectCommand = selectCommand; }

        internal StandInCommandBuilder Builder;

        protected override int Update(DataRow[] dataRows, DataTableMapping tableMapping)
        {
            // Commands are made only here, once Update receives rows; SqlCommandBuilder also hands
            // them out beforehand through GetInsertCommand, GetUpdateCommand and GetDeleteCommand,
            // which this stub lacks.
            if (Builder != null && dataRows.Length > 0) Builder.Complete(this, dataRows[0].Table);
            return base.Update(dataRows, tableMapping);
        }
    }

    /// <summary>Fills in the adapter's missing commands at its first Update: INSERT of all the
    /// table's columns that the DataTable holds except identity ones; UPDATE and DELETE found by
    /// the primary key's original values (none without a primary key, as with SqlCommandBuilder).</summary>
    public sealed class StandInCommandBuilder
    {
        public StandInCommandBuilder(StandInDataAdapter adapter) { adapter.Builder = this; }

        internal void Complete(StandInDataAdapter adapter, DataTable data)
        {
            if (adapter.InsertCommand != null && adapter.UpdateCommand != null && adapter.DeleteCommand != null) return;
            StandInCommand select = (StandInCommand)adapter.SelectCommand;
            StandInConnection connection = (StandInConnection)select.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try
            {
                StandInTransaction trans = (StandInTransaction)select.Transaction;
                StandInContext context = new StandInContext(connection, trans == null ? null : trans.Inner);
                string name = TableOf(select.CommandText);
                List<SqliteObject> all = SqliteSchema.Objects(context);
                SqliteObject table = all.Find(o => o.Type == "table" && o.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (table == null) throw new InvalidOperationException("Dynamic SQL generation needs a select from one table: " + select.CommandText);
                List<SqliteColumn> columns = SqliteSchema.Columns(context, table, all).FindAll(c => data.Columns.Contains(c.Name));
                List<SqliteColumn> values = columns.FindAll(c => !c.IsIdentity);
                List<SqliteColumn> keys = columns.FindAll(c => c.PkOrdinal > 0);
                string q = SqlTokens.Quote(table.Name);
                if (adapter.InsertCommand == null)
                {
                    StringBuilder names = new StringBuilder(), places = new StringBuilder();
                    for (int i = 0; i < values.Count; i++)
                    {
                        names.Append(i == 0 ? "" : ", ").Append(SqlTokens.Quote(values[i].Name));
                        places.Append(i == 0 ? "@p" : ", @p").Append(i);
                    }
                    adapter.InsertCommand = Make(select, "INSERT INTO " + q + " (" + names + ") VALUES (" + places + ")", values, new List<SqliteColumn>());
                }
                if (keys.Count == 0) return;
                if (adapter.UpdateCommand == null)
                    adapter.UpdateCommand = Make(select, "UPDATE " + q + " SET " + List(values, "@p", ", ") + " WHERE " + List(keys, "@o", " AND "), values, keys);
                if (adapter.DeleteCommand == null)
                    adapter.DeleteCommand = Make(select, "DELETE FROM " + q + " WHERE " + List(keys, "@o", " AND "), new List<SqliteColumn>(), keys);
            }
            finally
            {
                if (opened) connection.Close();
            }
        }

        private static string List(List<SqliteColumn> columns, string prefix, string separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < columns.Count; i++)
                sb.Append(i == 0 ? "" : separator).Append(SqlTokens.Quote(columns[i].Name)).Append(" = ").Append(prefix).Append(i);
            return sb.ToString();
        }

        private static StandInCommand Make(StandInCommand select, string sql, List<SqliteColumn> current, List<SqliteColumn> original)
        {
            StandInCommand c = new StandInCommand();
            c.Connection = select.Connection;
            c.Transaction = select.Transaction;
            c.CommandText = sql;
            c.UpdatedRowSource = UpdateRowSource.None;
            for (int i = 0; i < current.Count; i++)
                c.Parameters.Add(new StandInParameter("@p" + i, null) { SourceColumn = current[i].Name, SourceVersion = DataRowVersion.Current });
            for (int i = 0; i < original.Count; i++)
                c.Parameters.Add(new StandInParameter("@o" + i, null) { SourceColumn = original[i].Name, SourceVersion = DataRowVersion.Original });
            return c;
        }

        /// <summary>The table after the first FROM of a select (schema prefix dropped).</summary>
        private static string TableOf(string select)
        {
            List<SqlToken> t = SqlTokens.Tokenize(select ?? "");
            for (int i = SqlTokens.Next(t, -1); i >= 0; i = SqlTokens.Next(t, i))
                if (t[i].IsWord("FROM"))
                {
                    int n = SqlTokens.Next(t, i);
                    while (n >= 0 && SqlTokens.NextIs(t, n, ".")) n = SqlTokens.Next(t, SqlTokens.Next(t, n));
                    return n < 0 ? null : t[n].Name;
                }
            return null;
        }
    }
}
