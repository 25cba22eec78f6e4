// Stands in for the server's SQL language: the extension point for one dialect (SQL Server or
// Oracle) that turns the SQL the project sends into SQLite SQL just before it runs.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace DataRabbit.Stubs
{
    public abstract class StandInDialect
    {
        public static readonly StandInDialect SqlServer = new SqlServerDialect();
        public static readonly StandInDialect Oracle = new OracleDialect();

        /// <summary>The database (file) name that a connection string of this dialect names.</summary>
        public abstract string DatabaseNameOf(string connectionString);

        /// <summary>Rewrites one batch into SQLite SQL. May first run work of its own through the
        /// context (catalog refresh, procedure definition). Null or blank: nothing left to run.</summary>
        public abstract string Translate(string sql, StandInContext context);

        /// <summary>The .NET type the real server returns for a declared column type when
        /// Mono.Data.Sqlite would return another one; null when Mono's type is right.</summary>
        public virtual Type FieldTypeFor(string declaredType) { return null; }

        /// <summary>Lower-case type name without its (arguments).</summary>
        public static string BaseType(string declaredType)
        {
            string d = (declaredType ?? "").Trim().ToLowerInvariant();
            int p = d.IndexOf('(');
            return (p < 0 ? d : d.Substring(0, p)).Trim();
        }
    }

    /// <summary>The SQLite connection and transaction one command runs on.</summary>
    public sealed class StandInContext
    {
        public StandInContext(StandInConnection connection, SqliteTransaction transaction) { Connection = connection; Transaction = transaction; }

        public StandInConnection Connection { get; private set; }
        public SqliteTransaction Transaction { get; private set; }
        public StandInDialect Dialect { get { return Connection.Dialect; } }
        public string DatabaseName { get { return Connection.Database; } }

        /// <summary>A SQLite command; values come as name, value pairs and are bound as parameters.</summary>
        public SqliteCommand Command(string sql, params object[] nameValues)
        {
            SqliteCommand c = Connection.Inner.CreateCommand();
            c.Transaction = Transaction;
            c.CommandText = sql;
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                c.Parameters.Add(new SqliteParameter((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value));
            return c;
        }

        public int Execute(string sql, params object[] nameValues)
        {
            using (SqliteCommand c = Command(sql, nameValues)) return c.ExecuteNonQuery();
        }

        public List<object[]> Rows(string sql, params object[] nameValues)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand c = Command(sql, nameValues))
            using (SqliteDataReader r = c.ExecuteReader())
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }

        /// <summary>(Re)creates temp table <paramref name="name"/> with the declared columns and
        /// fills it with the rows (values bound as parameters).</summary>
        public void FillTempTable(string name, string columns, IEnumerable<object[]> rows)
        {
            string q = SqlTokens.Quote(name);
            Execute("DROP TABLE IF EXISTS temp." + q);
            Execute("CREATE TEMP TABLE " + q + " (" + columns + ")");
            foreach (object[] row in rows)
            {
                object[] nv = new object[row.Length * 2];
                string[] names = new string[row.Length];
                for (int i = 0; i < row.Length; i++) { nv[2 * i] = names[i] = "@p" + i; nv[2 * i + 1] = row[i]; }
                Execute("INSERT INTO temp." + q + " VALUES (" + string.Join(", ", names) + ")", nv);
            }
        }
    }
}
