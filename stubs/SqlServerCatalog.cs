// Stands in for SQL Server's catalog views: INFORMATION_SCHEMA.TABLES / COLUMNS / VIEWS /
// TABLE_CONSTRAINTS / KEY_COLUMN_USAGE / REFERENTIAL_CONSTRAINTS and sys.tables /
// sys.identity_columns / sys.triggers, with SQL Server's column names and types, computed from the
// SQLite file into temp tables just before a query that names them runs.
// Constraint names are made up: PK_<table>, FK_<table>_<referenced table>[_<n>] (SQLite keeps none).
using System;
using System.Collections.Generic;

namespace DataRabbit.Stubs
{
    internal static class SqlServerCatalog
    {
        private const string S = "nvarchar(128)";
        /// <summary>
        /// These views carry only a subset of SQL Server's columns; sys.identity_columns, for
        /// instance, lacks seed_value, increment_value and last_value.
        /// </summary>
        private static readonly Dictionary<string, string> columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "INFORMATION_SCHEMA.TABLES", "TABLE_CATALOG " + S + ", TABLE_SCHEMA " + S + ", TABLE_NAME " + S + ", TABLE_TYPE varchar(10)" },
            { "INFORMATION_SCHEMA.COLUMNS", "TABLE_CATALOG " + S + ", TABLE_SCHEMA " + S + ", TABLE_NAME " + S + ", COLUMN_NAME " + S +
              ", ORDINAL_POSITION int, COLUMN_DEFAULT nvarchar(4000), IS_NULLABLE varchar(3), DATA_TYPE " + S +
              ", CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION tinyint, NUMERIC_SCALE int" },
            { "INFORMATION_SCHEMA.VIEWS", "TABLE_CATALOG " + S + ", TABLE_SCHEMA " + S + ", TABLE_NAME " + S + ", VIEW_DEFINITION nvarchar(4000)" },
            { "INFORMATION_SCHEMA.TABLE_CONSTRAINTS", "CONSTRAINT_CATALOG " + S + ", CONSTRAINT_SCHEMA " + S + ", CONSTRAINT_NAME " + S +
              ", TABLE_CATALOG " + S + ", TABLE_SCHEMA " + S + ", TABLE_NAME " + S + ", CONSTRAINT_TYPE varchar(11)" },
            { "INFORMATION_SCHEMA.KEY_COLUMN_USAGE", "CONSTRAINT_CATALOG " + S + ", CONSTRAINT_SCHEMA " + S + ", CONSTRAINT_NAME " + S +
              ", TABLE_CATALOG " + S + ", TABLE_SCHEMA " + S + ", TABLE_NAME " + S + ", COLUMN_NAME " + S + ", ORDINAL_POSITION int" },
            { "INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS", "CONSTRAINT_CATALOG " + S + ", CONSTRAINT_SCHEMA " + S + ", CONSTRAINT_NAME " + S +
              ", UNIQUE_CONSTRAINT_CATALOG " + S + ", UNIQUE_CONSTRAINT_SCHEMA " + S + ", UNIQUE_CONSTRAINT_NAME " + S +
              ", MATCH_OPTION varchar(7), UPDATE_RULE varchar(11), DELETE_RULE varchar(11)" },
            { "sys.tables", "name " + S + ", object_id int, schema_id int, type char(2)" },
            { "sys.identity_columns", "object_id int, name " + S + ", column_id int" },
            { "sys.triggers", "name " + S + ", object_id int, parent_id int, is_disabled bit" },
        };

        /// <summary>The canonical name of catalog view schema.name, or null when it is not one.</summary>
        public static string Canonical(string schema, string name)
        {
            foreach (string key in columns.Keys)
                if (key.Equals(schema + "." + name, StringComparison.OrdinalIgnoreCase)) return key;
            return null;
        }

        public static void Refresh(StandInContext context, IEnumerable<string> names)
        {
            List<SqliteObject> all = SqliteSchema.Objects(context);
            string db = context.DatabaseName;
            foreach (string view in names)
            {
                List<object[]> rows = new List<object[]>();
                foreach (SqliteObject o in all)
                {
                    bool table = o.Type == "table";
                    if (!table && o.Type != "view" && o.Type != "trigger") continue;
                    switch (view)
                    {
                        case "INFORMATION_SCHEMA.TABLES":
                            if (o.Type != "trigger") rows.Add(new object[] { db, "dbo", o.Name, table ? "BASE TABLE" : "VIEW" });
                            break;
                        case "INFORMATION_SCHEMA.VIEWS":
                            if (o.Type == "view") rows.Add(new object[] { db, "dbo", o.Name, o.Sql });
                            break;
                        case "INFORMATION_SCHEMA.COLUMNS":
                            if (o.Type != "trigger")
                                foreach (SqliteColumn c in SqliteSchema.Columns(context, o, all)) rows.Add(ColumnRow(db, o.Name, c));
                            break;
                        case "sys.tables":
                            if (table) rows.Add(new object[] { o.Name, (int)o.Id, 1, "U" });
                            break;
                        case "sys.identity_columns":
                            if (table)
                                foreach (SqliteColumn c in SqliteSchema.Columns(context, o, all))
                                    if (c.IsIdentity) rows.Add(new object[] { (int)o.Id, c.Name, c.Ordinal });
                            break;
                        case "sys.triggers":
                            if (o.Type == "trigger" && !SqliteSchema.IsIdentityTrigger(o))
                            {
                                SqliteObject parent = all.Find(p => p.Type == "table" && p.Name.Equals(o.Table, StringComparison.OrdinalIgnoreCase));
                                // is_disabled is always false, whereas SQL Server gives 1 for a
                                // disabled trigger.
                                rows.Add(new object[] { o.Name, (int)o.Id, parent == null ? 0 : (int)parent.Id, false });
                            }
                            break;
                        default:
                            if (table) AddKeys(context, view, db, o, all, rows);
                            break;
                    }
                }
                context.FillTempTable(view, columns[view], rows);
            }
        }

        // TABLE_CONSTRAINTS, KEY_COLUMN_USAGE and REFERENTIAL_CONSTRAINTS rows of one table.
        private static void AddKeys(StandInContext context, string view, string db, SqliteObject t, List<SqliteObject> all, List<object[]> rows)
        {
            string pk = "PK_" + t.Name;
            List<SqliteColumn> keyColumns = SqliteSchema.Columns(context, t, all).FindAll(c => c.PkOrdinal > 0);
            keyColumns.Sort((a, b) => a.PkOrdinal.CompareTo(b.PkOrdinal));
            // Only PRIMARY KEY and FOREIGN KEY rows appear; SQL Server also lists UNIQUE and CHECK
            // constraints.
            if (keyColumns.Count > 0 && view == "INFORMATION_SCHEMA.TABLE_CONSTRAINTS")
                rows.Add(new object[] { db, "dbo", pk, db, "dbo", t.Name, "PRIMARY KEY" });
            if (view == "INFORMATION_SCHEMA.KEY_COLUMN_USAGE")
                foreach (SqliteColumn c in keyColumns) rows.Add(new object[] { db, "dbo", pk, db, "dbo", t.Name, c.Name, c.PkOrdinal });
            foreach (SqliteForeignKey fk in SqliteSchema.ForeignKeys(context, t.Name))
            {
                // UNIQUE_CONSTRAINT_NAME below is always the referenced table's PK_ name, whereas
                // SQL Server names the key actually referenced, which may be a unique constraint.
                string name = "FK_" + t.Name + "_" + fk.Table + (fk.Id == 0 ? "" : "_" + fk.Id);
                if (view == "INFORMATION_SCHEMA.KEY_COLUMN_USAGE")
                    rows.Add(new object[] { db, "dbo", name, db, "dbo", t.Name, fk.From, fk.Seq + 1 });
                else if (fk.Seq == 0 && view == "INFORMATION_SCHEMA.TABLE_CONSTRAINTS")
                    rows.Add(new object[] { db, "dbo", name, db, "dbo", t.Name, "FOREIGN KEY" });
                else if (fk.Seq == 0 && view == "INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS")
                    rows.Add(new object[] { db, "dbo", name, db, "dbo", "PK_" + fk.Table, "SIMPLE", Rule(fk.OnUpdate), Rule(fk.OnDelete) });
            }
        }

        internal static string Rule(string sqliteAction)
        {
            string a = (sqliteAction ?? "").ToUpperInvariant();
            return a == "CASCADE" || a == "SET NULL" || a == "SET DEFAULT" ? a : "NO ACTION";
        }

        private static object[] ColumnRow(string db, string table, SqliteColumn c)
        {
            string type = StandInDialect.BaseType(c.Type);
            if (type == "integer" || type == "") type = "int";
            int? a1 = null, a2 = null;
            int open = c.Type.IndexOf('(');
            if (open >= 0)
            {
                string[] args = c.Type.Substring(open + 1).TrimEnd(')', ' ').Split(',');
                int v;
                if (int.TryParse(args[0].Trim(), out v)) a1 = v;
                if (args.Length > 1 && int.TryParse(args[1].Trim(), out v)) a2 = v;
            }
            object length = DBNull.Value, precision = DBNull.Value, scale = DBNull.Value;
            switch (type)
            {
                case "char": case "varchar": case "nchar": case "nvarchar": case "binary": case "varbinary": length = a1 ?? 1; break;
                case "text": case "image": length = int.MaxValue; break;
                case "ntext": length = 1073741823; break;
                case "tinyint": precision = (byte)3; scale = 0; break;
                case "smallint": precision = (byte)5; scale = 0; break;
                case "int": precision = (byte)10; scale = 0; break;
                case "bigint": precision = (byte)19; scale = 0; break;
                case "decimal": case "numeric": precision = (byte)(a1 ?? 18); scale = a2 ?? 0; break;
                case "money": precision = (byte)19; scale = 4; break;
                case "smallmoney": precision = (byte)10; scale = 4; break;
                // SQL Server stores float(n) with n up to 24 as real and reports 24; here every
                // float reports 53.
                case "float": precision = (byte)53; break;
                case "real": precision = (byte)24; break;
            }
            // SQL Server wraps a numeric constant default twice, as ((0)); here a default gets at
            // most one pair of parentheses.
            string dflt = c.Default == null ? null : c.Default.StartsWith("(") ? c.Default : "(" + c.Default + ")";
            bool nullable = !c.NotNull && c.PkOrdinal == 0 && !c.IsIdentity;
            return new object[] { db, "dbo", table, c.Name, c.Ordinal, dflt, nullable ? "YES" : "NO", type, length, precision, scale };
        }
    }
}
