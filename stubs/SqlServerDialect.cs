// Stands in for SQL Server's T-SQL: rewrites the T-SQL the project sends (SqlPagerManager's
// "select top" paging, the command creator's statements, the schema accesser's catalog queries,
// create/drop table scripts, stored procedure definitions) into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Text;

namespace DataRabbit.Stubs
{
    internal sealed class SqlServerDialect : StandInDialect
    {
        private static readonly Dictionary<string, Type> fieldTypes = new Dictionary<string, Type>
        {
            { "integer", typeof(int) },        // T-SQL integer is int (and identity keys are declared INTEGER here)
            { "smalldatetime", typeof(DateTime) }, { "datetime2", typeof(DateTime) }, { "smallmoney", typeof(decimal) },
        };

        public override string DatabaseNameOf(string connectionString)
        {
            return StandInDatabases.ValueOf(connectionString, "Initial Catalog", "Database") ?? "master";
        }

        public override Type FieldTypeFor(string declaredType)
        {
            Type t;
            return fieldTypes.TryGetValue(BaseType(declaredType), out t) ? t : null;
        }

        public override string Translate(string sql, StandInContext context)
        {
            List<SqlToken> t = SqlTokens.Tokenize(sql);
            if (Procedure(t, context)) return null;
            HashSet<string> catalog = new HashSet<string>();
            Normalize(t, catalog);
            StringBuilder sb = new StringBuilder();
            foreach (List<SqlToken> st in Split(t))
            {
                int f = SqlTokens.Next(st, -1);
                if (f < 0) continue;
                string first = st[f].Text.ToUpperInvariant();
                // SQL Server would act on these statements; here SET options (SET IDENTITY_INSERT
                // included), USE and PRINT are dropped without effect.
                if (first == "SET" || first == "USE" || first == "PRINT" || first == "GO") continue; // session options, isolation levels
                List<string> after = new List<string>();
                if (first == "CREATE" && SqlTokens.NextIs(st, f, "TABLE")) CreateTable(st, f, after);
                Top(st);
                sb.Append(sb.Length == 0 ? "" : ";\n").Append(SqlTokens.Join(st));
                foreach (string a in after) sb.Append(";\n").Append(a);
            }
            if (catalog.Count > 0) SqlServerCatalog.Refresh(context, catalog);
            return sb.ToString();
        }

        // Rewrites that apply anywhere: N'', dbo., catalog views, functions, (max), storage clauses.
        private static void Normalize(List<SqlToken> t, HashSet<string> catalog)
        {
            for (int i = 0; i < t.Count; i++)
            {
                // These rewrites differ from SQL Server in several ways. GETDATE() becomes local
                // time as text, not a datetime. SCOPE_IDENTITY() and @@IDENTITY both become
                // last_insert_rowid(), which gives the rowid of any inserted row rather than NULL
                // for a table without identity, and ignores rows inserted by triggers, which
                // @@IDENTITY counts. LEN becomes length, which counts the trailing spaces that LEN
                // drops.
                SqlToken k = t[i];
                int j = SqlTokens.Next(t, i);
                if (k.Kind == SqlTokenKind.Word && k.Text.Equals("N", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].Kind == SqlTokenKind.String)
                    k.Clear();
                else if (k.IsName && j >= 0 && t[j].IsSymbol(".") && SqlTokens.Next(t, j) >= 0 && t[SqlTokens.Next(t, j)].IsName && !t[Math.Max(0, i - 1)].IsSymbol("."))
                {
                    int m = SqlTokens.Next(t, j);
                    string view = SqlServerCatalog.Canonical(k.Name, t[m].Name);
                    if (view != null)
                    {
                        catalog.Add(view);
                        SqlTokens.Clear(t, i + 1, m);
                        k.Kind = SqlTokenKind.QuotedName;
                        k.Text = SqlTokens.Quote(view);
                    }
                    else if (k.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase))
                        SqlTokens.Clear(t, i, j);
                }
                else if (k.Kind != SqlTokenKind.Word) continue;
                else if (k.IsWord("GETDATE")) Call(t, i, "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))");
                else if (k.IsWord("SCOPE_IDENTITY")) Call(t, i, "(last_insert_rowid())");
                else if (k.IsWord("@@IDENTITY")) k.Text = "(last_insert_rowid())";
                else if (k.IsWord("ISNULL") && SqlTokens.NextIs(t, i, "(")) k.Text = "ifnull";
                else if (k.IsWord("LEN") && SqlTokens.NextIs(t, i, "(")) k.Text = "length";
                else if (k.IsWord("CLUSTERED") || k.IsWord("NONCLUSTERED")) k.Clear();
                else if (k.IsWord("MAX") && SqlTokens.NextIs(t, i, ")") && SqlTokens.Prev(t, i) > 0 && t[SqlTokens.Prev(t, i)].IsSymbol("("))
                {
                    int type = SqlTokens.Prev(t, SqlTokens.Prev(t, i));
                    if (type >= 0 && (NameIs(t[type], "varchar") || NameIs(t[type], "nvarchar") || NameIs(t[type], "varbinary"))) k.Text = "-1";
                }
                else if (k.IsWord("WITH") && j >= 0 && t[j].IsSymbol("(")) SqlTokens.Clear(t, i, SqlTokens.Close(t, j)); // index options, table hints
                else if ((k.IsWord("ON") || k.IsWord("TEXTIMAGE_ON")) && j >= 0 && t[j].IsName && t[j].Name.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)
                         && !SqlTokens.NextIs(t, j, "KEY"))
                    SqlTokens.Clear(t, i, j); // filegroup
            }
        }

        private static bool NameIs(SqlToken k, string name)
        {
            return k.IsName && k.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
        }

        private static void Call(List<SqlToken> t, int i, string replacement)
        {
            int open = SqlTokens.Next(t, i), close = open < 0 ? -1 : SqlTokens.Next(t, open);
            if (close < 0 || !t[open].IsSymbol("(") || !t[close].IsSymbol(")")) return;
            t[i].Text = replacement;
            t[open].Clear();
            t[close].Clear();
        }

        // T-SQL needs no ';' between statements: split where a new statement plainly starts.
        private static List<List<SqlToken>> Split(List<SqlToken> t)
        {
            List<List<SqlToken>> result = new List<List<SqlToken>>();
            List<SqlToken> cur = new List<SqlToken>();
            int depth = 0;
            string kind = null;
            bool values = false, selected = false, noSplit = false;
            SqlToken prev = null;
            foreach (SqlToken k in t)
            {
                if (!k.Significant) { cur.Add(k); continue; }
                if (k.IsSymbol("(")) depth++;
                if (k.IsSymbol(")")) depth--;
                if (depth == 0 && k.IsSymbol(";"))
                {
                    result.Add(cur); cur = new List<SqlToken>(); kind = null; values = selected = noSplit = false; prev = null;
                    continue;
                }
                if (depth == 0 && kind != null && !noSplit && k.Kind == SqlTokenKind.Word && Starts(k.Text.ToUpperInvariant(), kind, prev, values || selected))
                {
                    result.Add(cur); cur = new List<SqlToken>(); kind = null; values = selected = false;
                }
                if (kind == null) kind = k.Text.ToUpperInvariant();
                else if (kind == "CREATE" && prev.IsWord("CREATE") && k.IsWord("TRIGGER")) noSplit = true;
                if (k.IsWord("VALUES")) values = true;
                if (depth == 0 && k.IsWord("SELECT") && kind == "INSERT") selected = true;
                cur.Add(k);
                prev = k;
            }
            result.Add(cur);
            return result;
        }

        // values: an INSERT has its VALUES or SELECT already.
        private static bool Starts(string w, string kind, SqlToken prev, bool values)
        {
            switch (w)
            {
                case "INSERT": return kind != "WITH";
                case "CREATE": case "ALTER": case "TRUNCATE": case "USE": case "PRINT": case "COMMIT": case "ROLLBACK": return true;
                case "DROP": return kind != "ALTER";
                case "DELETE": case "UPDATE": return kind != "WITH" && !prev.IsWord("ON") && !prev.IsWord("FOR") && !prev.IsWord("OF");
                case "SET": return kind != "UPDATE";
                case "SELECT":
                    return !(kind == "INSERT" && !values) && kind != "WITH" && !prev.IsWord("UNION") && !prev.IsWord("ALL")
                           && !prev.IsWord("EXCEPT") && !prev.IsWord("INTERSECT") && !prev.IsWord("AS");
                default: return false;
            }
        }

        // select [distinct] top n ... -> select [distinct] ... LIMIT n, at the end of the same (sub)query.
        private static void Top(List<SqlToken> st)
        {
            Stack<string> scopes = new Stack<string>();
            string root = null;
            for (int i = 0; i < st.Count; i++)
            {
                SqlToken k = st[i];
                if (k.IsSymbol("(")) scopes.Push(null);
                else if (k.IsSymbol(")") && scopes.Count > 0)
                {
                    string limit = scopes.Pop();
                    if (limit != null) k.Text = " LIMIT " + limit + ")";
                }
                else if (k.IsWord("SELECT"))
                {
                    int top = SqlTokens.Next(st, i);
                    if (top >= 0 && (st[top].IsWord("DISTINCT") || st[top].IsWord("ALL"))) top = SqlTokens.Next(st, top);
                    if (top < 0 || !st[top].IsWord("TOP")) continue;
                    int v = SqlTokens.Next(st, top);
                    if (v < 0) continue;
                    int end = st[v].IsSymbol("(") ? SqlTokens.Close(st, v) : v;
                    string limit = SqlTokens.Join(st, v, end + 1);
                    SqlTokens.Clear(st, top, end);
                    int w = SqlTokens.Next(st, end);
                    // WITH TIES is dropped, so exactly n rows come back, whereas SQL Server also
                    // returns rows tied with the last one.
                    if (w >= 0 && st[w].IsWord("WITH") && SqlTokens.NextIs(st, w, "TIES")) SqlTokens.Clear(st, w, SqlTokens.Next(st, w));
                    if (scopes.Count > 0) { scopes.Pop(); scopes.Push(limit); }
                    else root = limit;
                }
            }
            int last = SqlTokens.Prev(st, st.Count);
            if (root != null && last >= 0) st[last].Text += " LIMIT " + root;
        }

        // CREATE TABLE: an int identity primary key becomes INTEGER PRIMARY KEY AUTOINCREMENT; any
        // other identity column keeps its type and gets an __identity__ trigger (value = rowid).
        private static void CreateTable(List<SqlToken> st, int create, List<string> after)
        {
            int name = SqlTokens.Next(st, SqlTokens.Next(st, create));
            if (st[name].IsWord("IF")) name = SqlTokens.Next(st, SqlTokens.Next(st, SqlTokens.Next(st, name))); // IF NOT EXISTS
            int open = SqlTokens.Next(st, name);
            if (open < 0 || !st[open].IsSymbol("(")) return;
            string table = st[name].Name;
            int close = SqlTokens.Close(st, open);
            List<int[]> defs = new List<int[]>();
            for (int i = open + 1, depth = 0, s = open + 1; i <= close; i++)
            {
                if (st[i].IsSymbol("(")) depth++;
                else if (st[i].IsSymbol(")") && i < close) depth--;
                if (i == close || (depth == 0 && st[i].IsSymbol(","))) { defs.Add(new int[] { s, i }); s = i + 1; }
            }
            int[] pkDef = null, idDef = null;
            string pkColumn = null;
            foreach (int[] d in defs)
            {
                int f = SqlTokens.Next(st, d[0] - 1);
                if (f < 0 || f >= d[1]) continue;
                bool constraint = st[f].IsWord("CONSTRAINT") || st[f].IsWord("PRIMARY") || st[f].IsWord("FOREIGN") || st[f].IsWord("UNIQUE") || st[f].IsWord("CHECK");
                int pk = Find(st, d, "PRIMARY");
                if (constraint && pk >= 0 && SqlTokens.NextIs(st, pk, "KEY"))
                {
                    pkDef = d;
                    List<string> cols = new List<string>();
                    for (int i = SqlTokens.Next(st, SqlTokens.Next(st, pk)); i > 0 && i < d[1]; i = SqlTokens.Next(st, i))
                        if (st[i].IsName && !st[i].IsWord("ASC") && !st[i].IsWord("DESC")) cols.Add(st[i].Name);
                    pkColumn = cols.Count == 1 ? cols[0] : null;
                }
                else if (!constraint)
                {
                    int ty = SqlTokens.Next(st, f);
                    if (ty > 0 && st[ty].Kind == SqlTokenKind.QuotedName) { st[ty].Text = st[ty].Name; st[ty].Kind = SqlTokenKind.Word; } // [int]
                    int fk = Find(st, d, "FOREIGN");
                    if (fk >= 0 && SqlTokens.NextIs(st, fk, "KEY")) SqlTokens.Clear(st, fk, SqlTokens.Next(st, fk)); // inline FOREIGN KEY REFERENCES
                    if (Find(st, d, "IDENTITY") >= 0) idDef = d;
                }
            }
            if (idDef == null) return;
            int col = SqlTokens.Next(st, idDef[0] - 1), type = SqlTokens.Next(st, col), identity = Find(st, idDef, "IDENTITY");
            int idEnd = SqlTokens.NextIs(st, identity, "(") ? SqlTokens.Close(st, SqlTokens.Next(st, identity)) : identity;
            // The seed and increment of IDENTITY(seed, increment) are discarded, and values come
            // from the rowid instead.
            SqlTokens.Clear(st, identity, idEnd);
            int inlinePk = Find(st, idDef, "PRIMARY");
            string column = st[col].Name;
            bool isInt = st[type].IsWord("int") || st[type].IsWord("integer");
            if (isInt && (inlinePk >= 0 || (pkDef != null && column.Equals(pkColumn, StringComparison.OrdinalIgnoreCase))))
            {
                st[type].Text = "INTEGER PRIMARY KEY AUTOINCREMENT";
                if (inlinePk >= 0)
                {
                    int c = SqlTokens.Prev(st, SqlTokens.Prev(st, inlinePk));
                    if (c >= idDef[0] && st[c].IsWord("CONSTRAINT")) SqlTokens.Clear(st, c, inlinePk);
                    SqlTokens.Clear(st, inlinePk, SqlTokens.Next(st, inlinePk));
                }
                else if (pkDef[0] - 1 == open) SqlTokens.Clear(st, pkDef[0], pkDef[1]); // with one of its commas
                else SqlTokens.Clear(st, pkDef[0] - 1, pkDef[1] - 1);
            }
            else
            {
                // The column loses NOT NULL so that an insert can leave it NULL for the trigger to
                // fill; SQL Server keeps an identity column NOT NULL.
                for (int i = idDef[0]; i < idDef[1]; i++)
                    if (st[i].IsWord("NOT") && SqlTokens.NextIs(st, i, "NULL")) SqlTokens.Clear(st, i, SqlTokens.Next(st, i));
                // Unlike SQL Server, an explicit value can be inserted into this column without
                // IDENTITY_INSERT, because the trigger only fills NULL.
                string q = SqlTokens.Quote(table), c = SqlTokens.Quote(column);
                after.Add("CREATE TRIGGER " + SqlTokens.Quote(SqliteSchema.IdentityTriggerPrefix + table + "__" + column) + " AFTER INSERT ON " + q +
                          " FOR EACH ROW WHEN NEW." + c + " IS NULL BEGIN UPDATE " + q + " SET " + c + " = NEW.rowid WHERE rowid = NEW.rowid; END");
            }
        }

        private static int Find(List<SqlToken> st, int[] range, string word)
        {
            for (int i = range[0]; i < range[1]; i++) if (st[i].IsWord(word)) return i;
            return -1;
        }

        // CREATE [OR ALTER] PROC[EDURE] name @a type [= ...] [OUTPUT], ... AS body   /  DROP PROC[EDURE] name
        private static bool Procedure(List<SqlToken> t, StandInContext context)
        {
            int a = SqlTokens.Next(t, -1), b = SqlTokens.Next(t, a);
            if (b < 0) return false;
            if (t[b].IsWord("OR") && SqlTokens.NextIs(t, b, "ALTER")) b = SqlTokens.Next(t, SqlTokens.Next(t, b));
            if (!(t[b].IsWord("PROC") || t[b].IsWord("PROCEDURE")) || !(t[a].IsWord("CREATE") || t[a].IsWord("ALTER") || t[a].IsWord("DROP")))
                return false;
            int n = SqlTokens.Next(t, b);
            if (t[n].IsWord("dbo") && SqlTokens.NextIs(t, n, ".")) n = SqlTokens.Next(t, SqlTokens.Next(t, n));
            string name = t[n].Name;
            if (t[a].IsWord("DROP")) { StoredProcedures.Drop(context, name); return true; }
            List<KeyValuePair<string, bool>> parameters = new List<KeyValuePair<string, bool>>();
            int i = SqlTokens.Next(t, n), depth = 0;
            for (; i >= 0 && !(depth == 0 && t[i].IsWord("AS")); i = SqlTokens.Next(t, i))
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (t[i].Kind == SqlTokenKind.Word && t[i].Text.StartsWith("@")) parameters.Add(new KeyValuePair<string, bool>(t[i].Text, false));
                else if ((t[i].IsWord("OUTPUT") || t[i].IsWord("OUT")) && parameters.Count > 0)
                    parameters[parameters.Count - 1] = new KeyValuePair<string, bool>(parameters[parameters.Count - 1].Key, true);
            }
            if (i < 0) throw new InvalidOperationException("CREATE PROCEDURE " + name + ": AS expected.");
            int first = SqlTokens.Next(t, i), last = SqlTokens.Prev(t, t.Count);
            if (first >= 0 && t[first].IsWord("BEGIN") && t[last].IsWord("END")) { t[first].Clear(); t[last].Clear(); }
            // Define receives only parameter names and OUTPUT flags; parameter types and default
            // values are not passed.
            StoredProcedures.Define(context, name, parameters, SqlTokens.Join(t, i + 1, t.Count).Trim());
            return true;
        }
    }
}
