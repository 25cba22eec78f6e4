// Stands in for the server's stored procedures, in a plain form of the stand-in's own:
//
//   CREATE PROCEDURE name @a int, @b nvarchar(20), @total int OUTPUT AS <statements>
//   (also CREATE OR ALTER / ALTER PROCEDURE, PROC, an optional BEGIN ... END around the body,
//    and DROP PROCEDURE name), sent as one batch (a script batch or a command text).
//
// The definition is kept in the table __standin_procedures of the SQLite file (name, parameter
// list, body text; types and defaults of parameters are ignored). The body is one or more
// statements in the connection's dialect, using the parameters by name; no variables, IF or loops.
// Executing a command with CommandType.StoredProcedure and CommandText = name:
//  - every declared parameter is bound: the value of the command's parameter of the same name
//    (the prefix @ or : optional, case ignored) unless that one is Output-only; otherwise NULL;
//  - the body runs as one batch (inside the command's transaction, if any);
//  - the reader (or the DataSet that an adapter fills) holds the rows of the last statement that
//    returns rows; ExecuteScalar gives its first value; ExecuteNonQuery the rows changed;
//  - each Output / InputOutput parameter of the command gets the value of the same-named column
//    (without prefix, case ignored) in the last row of that last result, or DBNull when there is
//    no such column or no row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Mono.Data.Sqlite;

namespace DataRabbit.Stubs
{
    public static class StoredProcedures
    {
        private const string Table = "__standin_procedures";

        /// <summary>Stores (or replaces) a procedure; parameters are (name with prefix, is output).</summary>
        public static void Define(StandInContext context, string name, IList<KeyValuePair<string, bool>> parameters, string body)
        {
            StringBuilder list = new StringBuilder();
            foreach (KeyValuePair<string, bool> p in parameters) list.Append(p.Key).Append(p.Value ? " OUTPUT\n" : "\n");
            context.Execute("CREATE TABLE IF NOT EXISTS " + Table + " (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)");
            context.Execute("INSERT OR REPLACE INTO " + Table + " (name, parameters, body) VALUES (@name, @parameters, @body)",
                            "@name", name, "@parameters", list.ToString(), "@body", body);
        }

        public static void Drop(StandInContext context, string name)
        {
            context.Execute("CREATE TABLE IF NOT EXISTS " + Table + " (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)");
            if (context.Execute("DELETE FROM " + Table + " WHERE name = @name", "@name", name) == 0)
                throw new InvalidOperationException("Cannot drop the procedure '" + name + "', because it does not exist.");
        }

        /// <summary>Runs a procedure as described at the top of this file; returns its last result (or null).</summary>
        public static DataTable Execute(StandInContext context, string name, DbParameterCollection parameters, out int recordsAffected)
        {
            List<object[]> def = context.Rows("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @t", "@t", Table).Count == 0 ? new List<object[]>()
                : context.Rows("SELECT parameters, body FROM " + Table + " WHERE name = @name", "@name", name);
            if (def.Count == 0) throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
            string sql = context.Dialect.Translate((string)def[0][1], context);
            DataTable last = null;
            recordsAffected = 0;
            using (SqliteCommand c = context.Command(sql ?? ""))
            {
                foreach (string line in ((string)def[0][0]).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string declared = line.Split(' ')[0];
                    DbParameter p = Find(parameters, declared);
                    bool input = p != null && p.Direction != ParameterDirection.Output;
                    c.Parameters.Add(new SqliteParameter(declared, input && p.Value != null ? p.Value : DBNull.Value));
                }
                if (!string.IsNullOrEmpty(sql) && sql.Trim() != "")
                    using (DbDataReader r = new StandInDataReader(c.ExecuteReader(), context.Dialect, null))
                    {
                        do { if (r.FieldCount > 0) last = Load(r); } while (r.NextResult());
                        recordsAffected = r.RecordsAffected;
                    }
            }
            foreach (DbParameter p in parameters)
            {
                if (p.Direction != ParameterDirection.Output && p.Direction != ParameterDirection.InputOutput) continue;
                string column = p.ParameterName.TrimStart('@', ':');
                p.Value = last != null && last.Rows.Count > 0 && last.Columns.Contains(column) ? last.Rows[last.Rows.Count - 1][column] : DBNull.Value;
            }
            return last;
        }

        private static DbParameter Find(DbParameterCollection parameters, string declared)
        {
            foreach (DbParameter p in parameters)
                if (string.Equals(p.ParameterName.TrimStart('@', ':'), declared.TrimStart('@', ':'), StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }

        private static DataTable Load(DbDataReader r)
        {
            DataTable t = new DataTable();
            for (int i = 0; i < r.FieldCount; i++)
            {
                string name = r.GetName(i);
                t.Columns.Add(name == "" || t.Columns.Contains(name) ? "Column" + (i + 1) : name, r.GetFieldType(i));
            }
            object[] values = new object[r.FieldCount];
            while (r.Read()) { r.GetValues(values); t.Rows.Add(values); }
            return t;
        }
    }
}
