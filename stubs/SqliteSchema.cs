// Stands in for the server's system tables: what the SQLite file holds (tables, views, triggers,
// columns, keys, identity columns), read from sqlite_master and the table-valued pragmas.
using System;
using System.Collections.Generic;

namespace DataRabbit.Stubs
{
    public sealed class SqliteObject { public long Id; public string Type, Name, Table, Sql; } // type: table, view, trigger, index; Table: tbl_name

    // Ordinal 1-based; Type as declared; PkOrdinal 0 when not in the primary key.
    public sealed class SqliteColumn { public int Ordinal, PkOrdinal; public string Name, Type, Default; public bool NotNull, IsIdentity; }

    // Table and To: the referenced table and column (To null: its primary key).
    public sealed class SqliteForeignKey { public int Id, Seq; public string Table, From, To, OnUpdate, OnDelete; }

    public static class SqliteSchema
    {
        /// <summary>Identity columns that cannot be SQLite's INTEGER PRIMARY KEY AUTOINCREMENT get a
        /// trigger named __identity__&lt;table&gt;__&lt;column&gt; that sets them to the row's rowid.</summary>
        public const string IdentityTriggerPrefix = "__identity__";

        /// <summary>The user's objects (not sqlite_*, __standin_*, nor identity triggers).</summary>
        public static List<SqliteObject> Objects(StandInContext context)
        {
            List<SqliteObject> list = new List<SqliteObject>();
            foreach (object[] r in context.Rows("SELECT rowid, type, name, tbl_name, sql FROM sqlite_master ORDER BY rowid"))
            {
                SqliteObject o = new SqliteObject { Id = Convert.ToInt64(r[0]), Type = (string)r[1], Name = (string)r[2], Table = (string)r[3], Sql = r[4] as string };
                if (!o.Name.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase) && !o.Name.StartsWith("__standin_", StringComparison.OrdinalIgnoreCase))
                    list.Add(o);
            }
            return list;
        }

        public static bool IsIdentityTrigger(SqliteObject o)
        {
            return o.Type == "trigger" && o.Name.StartsWith(IdentityTriggerPrefix, StringComparison.Ordinal);
        }

        public static List<SqliteColumn> Columns(StandInContext context, SqliteObject table, IList<SqliteObject> all)
        {
            List<SqliteColumn> list = new List<SqliteColumn>();
            foreach (object[] r in context.Rows("SELECT cid, name, type, \"notnull\", dflt_value, pk FROM pragma_table_info(@t)", "@t", table.Name))
                list.Add(new SqliteColumn
                {
                    Ordinal = Convert.ToInt32(r[0]) + 1, Name = (string)r[1], Type = r[2] as string ?? "",
                    NotNull = Convert.ToInt64(r[3]) != 0, Default = r[4] as string, PkOrdinal = Convert.ToInt32(r[5])
                });
            bool autoIncrement = table.Sql != null && table.Sql.IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0;
            foreach (SqliteColumn c in list)
            {
                c.IsIdentity = autoIncrement && c.PkOrdinal == 1 && c.Type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
                               && list.FindAll(x => x.PkOrdinal > 0).Count == 1;
                string trigger = IdentityTriggerPrefix + table.Name + "__" + c.Name;
                foreach (SqliteObject o in all)
                    if (o.Type == "trigger" && o.Name.Equals(trigger, StringComparison.OrdinalIgnoreCase)) c.IsIdentity = true;
            }
            return list;
        }

        public static List<SqliteForeignKey> ForeignKeys(StandInContext context, string table)
        {
            List<SqliteForeignKey> list = new List<SqliteForeignKey>();
            foreach (object[] r in context.Rows("SELECT id, seq, \"table\", \"from\", \"to\", on_update, on_delete FROM pragma_foreign_key_list(@t) ORDER BY id, seq", "@t", table))
                list.Add(new SqliteForeignKey
                {
                    Id = Convert.ToInt32(r[0]), Seq = Convert.ToInt32(r[1]), Table = (string)r[2], From = (string)r[3],
                    To = r[4] as string, OnUpdate = r[5] as string, OnDelete = r[6] as string
                });
            return list;
        }
    }
}
