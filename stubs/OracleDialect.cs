// Stands in for Oracle's SQL: rewrites the Oracle SQL the project sends (OraclePagerManager's
// rownum paging, OracleSchemaAccesser's sequence and trigger for an auto-increased column and its
// dictionary queries, sequences' nextval / currval, "from dual", COMMENT ON COLUMN) into SQLite
// SQL, and gives columns the .NET types OracleClient gives. ":" parameters are SQLite's own.
// A sequence is the one-row table __standin_seq_<name>; the trigger that feeds a column from it
// becomes an AFTER INSERT trigger that sets the inserted row's column (so the insert must give the
// column a value, which the trigger replaces); a comment keeps BEFORE INSERT for user_triggers. Names are as SQLite keeps them: Oracle keeps
// unquoted names in upper case, so write them in upper case.
using System;
using System.Text.RegularExpressions;

namespace DataRabbit.Stubs
{
    internal sealed class OracleDialect : StandInDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const string SequencePrefix = "__standin_seq_";

        private static readonly Regex commentOn = new Regex(@"^\s*comment\s+on\s+column\s+(\w+)\.(\w+)\s+is\s+'((?:[^']|'')*)'\s*;?\s*$", Options);
        private static readonly Regex createSequence = new Regex(@"^\s*create\s+sequence\s+(\w+)(.*)$", Options);
        private static readonly Regex sequenceTrigger = new Regex(@"^\s*create\s+or\s+replace\s+trigger\s+(\w+)\s+before\s+insert\s+on\s+(\w+)\s+for\s+each\s+row\s+begin\s+select\s+(\w+)\.nextval\s+into\s+:new\.(\w+)\s+from\s+dual\s*;\s*end\s*;?\s*$", Options);
        private static readonly Regex rownumPage = new Regex(@"\(\s*select\s+rownum\s+(\w+)\s*,(.+?)\s+from\s+(\(.+\)\s*\w+)\s+where\s+rownum\s*<=\s*(\d+)\s*\)(\s*where)", Options);
        private static readonly Regex sequenceValue = new Regex(@"(?<![:\w.])(\w+)\.(nextval|currval)\b", Options);
        private static readonly Regex dual = new Regex(@"\s+from\s+dual\b", Options);

        public override string DatabaseNameOf(string connectionString)
        {
            return StandInDatabases.ValueOf(connectionString, "Data Source");
        }

        /// <summary>OracleClient gives every NUMBER (and FLOAT, INTEGER) as decimal, DATE as
        /// DateTime, BLOB and RAW as byte[], the character types as string.</summary>
        public override Type FieldTypeFor(string declaredType)
        {
            switch (BaseType(declaredType))
            {
                case "number": case "integer": case "int": case "float": return typeof(decimal);
                case "date": case "timestamp": return typeof(DateTime);
                case "blob": case "raw": return typeof(byte[]);
                case "varchar2": case "nvarchar2": case "char": case "nchar": case "clob": return typeof(string);
            }
            return null;
        }

        public override string Translate(string sql, StandInContext context)
        {
            Match m = commentOn.Match(sql);
            if (m.Success)
            {
                context.Execute(OracleCatalog.CreateCommentTable);
                context.Execute("INSERT OR REPLACE INTO " + OracleCatalog.CommentTable + " VALUES (:t, :c, :v)",
                    ":t", m.Groups[1].Value, ":c", m.Groups[2].Value, ":v", m.Groups[3].Value.Replace("''", "'"));
                return null;
            }
            m = createSequence.Match(sql);
            if (m.Success)
            {
                Match by = Regex.Match(m.Groups[2].Value, @"increment\s+by\s+(-?\d+)", Options);
                Match start = Regex.Match(m.Groups[2].Value, @"start\s+with\s+(-?\d+)", Options);
                long increment = by.Success ? long.Parse(by.Groups[1].Value) : 1;
                string table = Sequence(m.Groups[1].Value);
                context.Execute("CREATE TABLE " + table + " (CURRVAL number, INCREMENT number)");
                context.Execute("INSERT INTO " + table + " VALUES (:v, :i)", ":v", (start.Success ? long.Parse(start.Groups[1].Value) : 1) - increment, ":i", increment);
                return null;
            }
            m = sequenceTrigger.Match(sql);
            if (m.Success)
            {
                string table = Sequence(m.Groups[3].Value);
                context.Execute("DROP TRIGGER IF EXISTS " + m.Groups[1].Value);
                return string.Format("CREATE TRIGGER {0} /* BEFORE INSERT */ AFTER INSERT ON {1} FOR EACH ROW BEGIN UPDATE {2} SET CURRVAL = CURRVAL + INCREMENT; " +
                    "UPDATE {1} SET {3} = (SELECT CURRVAL FROM {2}) WHERE rowid = new.rowid; END", m.Groups[1].Value, m.Groups[2].Value, table, m.Groups[4].Value);
            }

            // rownum numbers the rows in the order the sorted subquery gives them.
            sql = rownumPage.Replace(sql, "(select * from (select row_number() over () $1,$2 from $3) where $1<=$4)$5");
            sql = sequenceValue.Replace(sql, delegate(Match v)
            {
                string table = Sequence(v.Groups[1].Value);
                if (v.Groups[2].Value.Equals("nextval", StringComparison.OrdinalIgnoreCase))
                {
                    context.Execute("UPDATE " + table + " SET CURRVAL = CURRVAL + INCREMENT");
                }
                return "(SELECT CURRVAL FROM " + table + ")";
            });
            sql = dual.Replace(sql, "");
            OracleCatalog.Refresh(context, sql);
            return sql;
        }

        private static string Sequence(string name)
        {
            return SqlTokens.Quote(SequencePrefix + name);
        }
    }
}
