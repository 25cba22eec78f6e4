// Stands in for Oracle's data dictionary views: user_tab_columns, user_col_comments,
// user_constraints, all_cons_columns, user_tables, user_views and user_triggers, with Oracle's
// leading columns in Oracle's order and types, computed from the SQLite file into temp tables just
// before a query that names them runs. Column comments are the ones COMMENT ON COLUMN left in
// __standin_col_comments. A primary key keeps the name its CONSTRAINT clause gave it (else
// SYS_C_<table>_P); foreign keys are named SYS_C_<table>_R<n> (SQLite keeps no name for them).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DataRabbit.Stubs
{
    internal static class OracleCatalog
    {
        public const string CommentTable = "__standin_col_comments";
        public const string CreateCommentTable = "CREATE TABLE IF NOT EXISTS " + CommentTable + " (TABLE_NAME varchar2(128), COLUMN_NAME varchar2(128), COMMENTS varchar2(4000), PRIMARY KEY (TABLE_NAME, COLUMN_NAME))";
        /// <summary>
        /// Every OWNER and R_OWNER gets this fixed name, whereas Oracle gives the schema that owns
        /// the object.
        /// </summary>
        private const string Owner = "STANDIN";
        private const string S = "varchar2(128)";
        private static readonly Dictionary<string, string> columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "user_tab_columns", "TABLE_NAME " + S + ", COLUMN_NAME " + S + ", DATA_TYPE " + S + ", DATA_TYPE_MOD varchar2(3), DATA_TYPE_OWNER " + S +
              ", DATA_LENGTH number, DATA_PRECISION number, DATA_SCALE number, NULLABLE varchar2(1), COLUMN_ID number" },
            { "user_col_comments", "TABLE_NAME " + S + ", COLUMN_NAME " + S + ", COMMENTS varchar2(4000)" },
            { "user_constraints", "OWNER " + S + ", CONSTRAINT_NAME " + S + ", CONSTRAINT_TYPE varchar2(1), TABLE_NAME " + S +
              ", SEARCH_CONDITION varchar2(4000), R_OWNER " + S + ", R_CONSTRAINT_NAME " + S + ", DELETE_RULE varchar2(9), STATUS varchar2(8)" },
            { "all_cons_columns", "OWNER " + S + ", CONSTRAINT_NAME " + S + ", TABLE_NAME " + S + ", COLUMN_NAME varchar2(4000), POSITION number" },
            { "user_tables", "TABLE_NAME " + S + ", TABLESPACE_NAME varchar2(30)" },
            { "user_views", "VIEW_NAME " + S + ", TEXT_LENGTH number, TEXT varchar2(4000)" },
            { "user_triggers", "TRIGGER_NAME " + S + ", TRIGGER_TYPE varchar2(16), TRIGGERING_EVENT varchar2(246), TABLE_OWNER " + S +
              ", BASE_OBJECT_TYPE varchar2(18), TABLE_NAME " + S },
        };

        /// <summary>Builds the views that the SQL names.</summary>
        public static void Refresh(StandInContext context, string sql)
        {
            List<SqliteObject> all = null;
            foreach (string view in columns.Keys)
            {
                if (!Regex.IsMatch(sql, @"\b" + view + @"\b", RegexOptions.IgnoreCase)) continue;
                if (all == null) all = SqliteSchema.Objects(context);
                List<object[]> rows = new List<object[]>();
                bool commented = context.Rows("SELECT 1 FROM sqlite_master WHERE name = :n", ":n", CommentTable).Count > 0;
                foreach (SqliteObject o in all)
                {
                    bool table = o.Type == "table";
                    switch (view)
                    {
                        case "user_tab_columns":
                            if (table || o.Type == "view")
                                foreach (SqliteColumn c in SqliteSchema.Columns(context, o, all)) rows.Add(ColumnRow(o.Name, c));
                            break;
                        case "user_col_comments":
                            if (table || o.Type == "view")
                                foreach (SqliteColumn c in SqliteSchema.Columns(context, o, all))
                                {
                                    List<object[]> comment = commented ? context.Rows("SELECT COMMENTS FROM " + CommentTable + " WHERE TABLE_NAME = :t AND COLUMN_NAME = :c", ":t", o.Name, ":c", c.Name) : new List<object[]>();
                                    rows.Add(new object[] { o.Name, c.Name, comment.Count == 0 ? null : comment[0][0] });
                                }
                            break;
                        case "user_tables":
                            // Every table reports tablespace USERS, whereas Oracle gives the
                            // tablespace the table is actually stored in.
                            if (table) rows.Add(new object[] { o.Name, "USERS" });
                            break;
                        case "user_views":
                            if (o.Type == "view") rows.Add(new object[] { o.Name, o.Sql.Length, o.Sql });
                            break;
                        case "user_triggers":
                            if (o.Type == "trigger" && !SqliteSchema.IsIdentityTrigger(o))
                            {
                                Match m = Regex.Match(o.Sql, @"\b(before|after|instead\s+of)\s+(insert|update|delete)\b", RegexOptions.IgnoreCase);
                                // BASE_OBJECT_TYPE is always TABLE, whereas Oracle gives VIEW for
                                // a trigger defined on a view.
                                rows.Add(new object[] { o.Name, m.Groups[1].Value.ToUpperInvariant() + " EACH ROW", m.Groups[2].Value.ToUpperInvariant(), Owner, "TABLE", o.Table });
                            }
                            break;
                        default:
                            if (table) AddKeys(context, view, o, all, rows);
                            break;
                    }
                }
                context.FillTempTable(view, columns[view], rows);
            }
        }

        // user_constraints or all_cons_columns rows of one table's primary key and foreign keys
        // (these in the order they were declared).
        private static void AddKeys(StandInContext context, string view, SqliteObject t, List<SqliteObject> all, List<object[]> rows)
        {
            bool constraints = view == "user_constraints";
            List<SqliteColumn> keyColumns = SqliteSchema.Columns(context, t, all).FindAll(c => c.PkOrdinal > 0);
            keyColumns.Sort((a, b) => a.PkOrdinal.CompareTo(b.PkOrdinal));
            // Only primary and foreign keys are listed, always ENABLED; Oracle's user_constraints
            // also has check (C, NOT NULL included) and unique (U) rows, and STATUS can be
            // DISABLED.
            if (keyColumns.Count > 0 && constraints)
                rows.Add(new object[] { Owner, PKeyName(t), "P", t.Name, null, null, null, null, "ENABLED" });
            if (!constraints)
                foreach (SqliteColumn c in keyColumns) rows.Add(new object[] { Owner, PKeyName(t), t.Name, c.Name, c.PkOrdinal });
            List<SqliteForeignKey> fks = SqliteSchema.ForeignKeys(context, t.Name);
            fks.Sort((a, b) => a.Id != b.Id ? b.Id.CompareTo(a.Id) : a.Seq.CompareTo(b.Seq));
            foreach (SqliteForeignKey fk in fks)
            {
                string name = "SYS_C_" + t.Name + "_R" + fk.Id;
                SqliteObject parent = all.Find(p => p.Type == "table" && p.Name.Equals(fk.Table, StringComparison.OrdinalIgnoreCase));
                // R_CONSTRAINT_NAME always names the parent's primary key, whereas Oracle names
                // the key actually referenced, which may be a unique key. Rule can also give SET
                // DEFAULT, a DELETE_RULE that Oracle never reports.
                if (constraints && fk.Seq == 0)
                    rows.Add(new object[] { Owner, name, "R", t.Name, null, Owner, parent == null ? null : PKeyName(parent), SqlServerCatalog.Rule(fk.OnDelete), "ENABLED" });
                else if (!constraints)
                    rows.Add(new object[] { Owner, name, t.Name, fk.From, fk.Seq + 1 });
            }
        }

        private static string PKeyName(SqliteObject table)
        {
            Match m = Regex.Match(table.Sql ?? "", @"\bconstraint\s+""?(\w+)""?\s+primary\s+key", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : "SYS_C_" + table.Name + "_P";
        }

        // NUMBER(p[,s]) gives DATA_PRECISION p and DATA_SCALE s (0 when left out), a plain NUMBER
        // neither, INTEGER scale 0; lengths are in bytes (NUMBER 22, DATE 7, N... types two a
        // character); key columns are not nullable.
        private static object[] ColumnRow(string table, SqliteColumn c)
        {
            string type = StandInDialect.BaseType(c.Type).ToUpperInvariant();
            Match args = Regex.Match(c.Type, @"\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\)");
            object length = 22, precision = null, scale = null;
            switch (type)
            {
                case "NUMBER": case "INTEGER": case "INT":
                    if (args.Success) precision = int.Parse(args.Groups[1].Value);
                    if (args.Success || type != "NUMBER") scale = args.Groups[2].Success ? int.Parse(args.Groups[2].Value) : 0;
                    type = "NUMBER";
                    break;
                case "FLOAT": precision = args.Success ? int.Parse(args.Groups[1].Value) : 126; break;
                case "DATE": length = 7; break;
                case "BLOB": case "CLOB": length = 4000; break;
                default:
                    int chars = args.Success ? int.Parse(args.Groups[1].Value) : 1;
                    length = type.StartsWith("N") ? chars * 2 : chars;
                    break;
            }
            return new object[] { table, c.Name, type, null, null, length, precision, scale, c.NotNull || c.PkOrdinal > 0 ? "N" : "Y", c.Ordinal };
        }
    }
}
