// Stands in for the SQL parsers of the real servers: a lossless tokenizer that the dialect
// translators (SQL Server, Oracle) use to rewrite the SQL the project sends into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Text;

namespace DataRabbit.Stubs
{
    /// <summary>
    /// Splits SQL text into a flat list of typed tokens in one character scan, then lets callers
    /// walk, match and blank those tokens and join their texts back into SQL. The navigation
    /// helpers skip whitespace and comment tokens, and Close finds the matching parenthesis by
    /// counting depth. Clearing a range turns its tokens into empty space tokens, so the other
    /// tokens keep their indices while the joined text leaves the cleared ones out.
    /// </summary>
    public enum SqlTokenKind { Space, Comment, String, QuotedName, Word, Number, Symbol }

    public sealed class SqlToken
    {
        public SqlTokenKind Kind;
        public string Text;
        public SqlToken(SqlTokenKind kind, string text) { Kind = kind; Text = text; }

        public bool Significant { get { return Kind != SqlTokenKind.Space && Kind != SqlTokenKind.Comment; } }
        public bool IsName { get { return Kind == SqlTokenKind.Word || Kind == SqlTokenKind.QuotedName; } }
        /// <summary>The identifier without quotes.</summary>
        public string Name { get { return Kind == SqlTokenKind.QuotedName ? Text.Substring(1, Text.Length - 2).Replace("\"\"", "\"") : Text; } }
        public bool IsWord(string word) { return Kind == SqlTokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsSymbol(string s) { return Kind == SqlTokenKind.Symbol && Text == s; }
        /// <summary>Removes the token from the output (it becomes an empty space token).</summary>
        public void Clear() { Kind = SqlTokenKind.Space; Text = ""; }
        public override string ToString() { return Text; }
    }

    public static class SqlTokens
    {
        /// <summary>Splits SQL into tokens; joining the texts gives the SQL back, except that
        /// [bracketed] names become "double-quoted" names.</summary>
        public static List<SqlToken> Tokenize(string sql)
        {
            List<SqlToken> list = new List<SqlToken>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int s = i;
                SqlTokenKind k;
                if (char.IsWhiteSpace(c)) { while (i < n && char.IsWhiteSpace(sql[i])) i++; k = SqlTokenKind.Space; }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; k = SqlTokenKind.Comment; }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; k = SqlTokenKind.Comment; }
                else if (c == '\'' || c == '"')
                {
                    for (i++; i < n; i++)
                        if (sql[i] == c) { if (i + 1 < n && sql[i + 1] == c) i++; else { i++; break; } }
                    k = c == '\'' ? SqlTokenKind.String : SqlTokenKind.QuotedName;
                }
                else if (c == '[')
                {
                    for (i++; i < n; i++)
                        if (sql[i] == ']') { if (i + 1 < n && sql[i + 1] == ']') i++; else break; }
                    string name = sql.Substring(s + 1, Math.Min(i, n) - s - 1).Replace("]]", "]");
                    i = Math.Min(i + 1, n);
                    list.Add(new SqlToken(SqlTokenKind.QuotedName, Quote(name)));
                    continue;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    for (i++; i < n && (char.IsLetterOrDigit(sql[i]) || "_@#$".IndexOf(sql[i]) >= 0); i++) { }
                    k = SqlTokenKind.Word;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    for (i++; i < n && (char.IsDigit(sql[i]) || sql[i] == '.'); i++) { }
                    k = SqlTokenKind.Number;
                }
                else { i++; k = SqlTokenKind.Symbol; }
                list.Add(new SqlToken(k, sql.Substring(s, i - s)));
            }
            return list;
        }

        public static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        public static string Join(IList<SqlToken> tokens, int from, int to)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = from; i < to && i < tokens.Count; i++) sb.Append(tokens[i].Text);
            return sb.ToString();
        }

        public static string Join(IList<SqlToken> tokens) { return Join(tokens, 0, tokens.Count); }

        /// <summary>Index of the next significant token after i, or -1.</summary>
        public static int Next(IList<SqlToken> t, int i)
        {
            for (i++; i < t.Count; i++) if (t[i].Significant) return i;
            return -1;
        }

        /// <summary>Index of the previous significant token before i, or -1.</summary>
        public static int Prev(IList<SqlToken> t, int i)
        {
            for (i--; i >= 0; i--) if (t[i].Significant) return i;
            return -1;
        }

        public static bool NextIs(IList<SqlToken> t, int i, string wordOrSymbol)
        {
            int j = Next(t, i);
            return j >= 0 && (t[j].IsWord(wordOrSymbol) || t[j].IsSymbol(wordOrSymbol));
        }

        /// <summary>Index of the ')' matching the '(' at open (or the last index).</summary>
        public static int Close(IList<SqlToken> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")") && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        public static void Clear(IList<SqlToken> t, int from, int to)
        {
            for (int i = from; i <= to && i < t.Count; i++) t[i].Clear();
        }
    }
}
