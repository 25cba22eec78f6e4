/*
 * Implements the schema accesser for SQL Server. Column types come from an empty select on the
 * table; lengths, nullability, keys, identity and foreign keys come from INFORMATION_SCHEMA and
 * sys catalog views, with names matched ignoring case. CreateTable turns a DataSchema back into
 * one create table statement. All catalog reads go through Query, which binds the table name as
 * @table, and QueryNames, which keeps the first column of each row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataRabbit.DBAccessing.Core;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// Reads and changes the schema of a SQL Server database through its catalog views.
    /// </summary>
    public class SqlSchemaAccesser : BaseSchemaAccesser
    {
        public SqlSchemaAccesser(IDataElementFactory factory, IDbTransaction trans)
            : base(factory, trans)
        {
        }

        /// <summary>
        /// Column types are those of the table's own (empty) result; length, nullability, key,
        /// identity and foreign keys come from the catalog.
        /// </summary>
        public override DataSchema DoGetDataSchema(string table)
        {
            DataSchema result = new DataSchema();
            // An empty result gives the ordered columns and their CLR types without reading any
            // data.
            DataTable columns = this.commandExcuter.GetEmptyTable(table);
            // Matched to the result's columns by name below; for each column the first matching
            // catalog row wins.
            DataTable infos = this.Query("SELECT COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table", table);
            IList<string> pkeys = this.QueryNames("SELECT k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS t INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME = t.CONSTRAINT_NAME AND k.TABLE_NAME = t.TABLE_NAME WHERE t.CONSTRAINT_TYPE = 'PRIMARY KEY' AND t.TABLE_NAME = @table", table);
            IList<string> identities = this.QueryNames("SELECT c.name FROM sys.identity_columns c INNER JOIN sys.tables t ON t.object_id = c.object_id WHERE t.name = @table", table);
            // Pairs each referencing column with the referenced column at the same ordinal
            // position, so a composite key yields one row per column.
            DataTable fkeys = this.Query("SELECT k.COLUMN_NAME, p.TABLE_NAME, p.COLUMN_NAME FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS r INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME = r.CONSTRAINT_NAME INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE p ON p.CONSTRAINT_NAME = r.UNIQUE_CONSTRAINT_NAME AND p.ORDINAL_POSITION = k.ORDINAL_POSITION WHERE k.TABLE_NAME = @table", table);

            foreach (DataColumn col in columns.Columns)
            {
                ColumnSchema column = new ColumnSchema(col.ColumnName, col.DataType);
                foreach (DataRow row in infos.Rows)
                {
                    if (string.Equals(col.ColumnName, row[0].ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // A null CHARACTER_MAXIMUM_LENGTH, as for non-character types, becomes 0.
                        // SQL Server reports -1 for max types, and CreateTable turns both values
                        // back into max.
                        column.MaxLength = row[1] == DBNull.Value ? 0 : Convert.ToInt32(row[1]);
                        column.AllowNull = row[2].ToString() == "YES";
                        // Compared with the DATA_TYPE text exactly as the catalog returns it.
                        column.IsTimestamp = row[3].ToString() == "timestamp";
                        break;
                    }
                }
                // Case-insensitive LINQ Contains, matching how the catalog rows are compared
                // above.
                column.IsPrimaryKey = pkeys.Contains(col.ColumnName, StringComparer.OrdinalIgnoreCase);
                column.AutoIncreased = identities.Contains(col.ColumnName, StringComparer.OrdinalIgnoreCase);
                result.AddColumnSchema(column);
            }
            foreach (DataRow row in fkeys.Rows)
            {
                ForeignKey foreignkey = new ForeignKey();
                foreignkey.Name = row[0].ToString();
                foreignkey.ParentTable = row[1].ToString();
                foreignkey.ParentPKey = row[2].ToString();
                result.AddForeignKey(foreignkey);
            }
            return result;
        }

        /// <summary>
        /// string and byte[] columns take MaxLength, or max when it is not positive.
        /// </summary>
        public override void CreateTable(string table, DataSchema schema, bool createFKeys)
        {
            IList<string> parts = new List<string>();
            foreach (ColumnSchema column in schema.ColumnSchemaList)
            {
                // The SQL type name comes from the factory's mapping of the CLR type.
                string part = this.dataElementFactory.FormatFiledSafely(column.ColumnName) + " " + this.dataElementFactory.ConvertToLocalDbTypeString(column.ColumnType);
                // Only types TypeHelper does not treat as fixed-length get a length, e.g. a string
                // with MaxLength 50 gives "(50)", and one with 0 or -1 gives "(max)".
                if (!TypeHelper.IsFixLength(column.ColumnType))
                {
                    part = part + string.Format("({0})", column.MaxLength > 0 ? column.MaxLength.ToString() : "max");
                }
                if (column.AutoIncreased)
                {
                    // DoGetDataSchema reads neither seed nor step, so every identity column is
                    // created starting at 1 and stepping by 1.
                    part = part + " identity(1,1)";
                }
                if (!column.AllowNull)
                {
                    part = part + " not null";
                }
                parts.Add(part);
            }
            if (schema.PKeyList.Count > 0)
            {
                // The constraint is named PK_ plus the table name, e.g. PK_Users; its column list
                // comes from PrimaryKey.GetPKeyString.
                parts.Add(string.Format("CONSTRAINT PK_{0} PRIMARY KEY({1})", table, schema.PrimaryKey.GetPKeyString()));
            }
            if (createFKeys)
            {
                foreach (ForeignKey fk in schema.ForeignKeyList)
                {
                    // Each ForeignKey becomes its own single-column clause; SQL Server rejects the
                    // statement if the referenced table does not exist yet.
                    parts.Add(string.Format("FOREIGN KEY ({0}) REFERENCES {1}({2})", fk.Name, fk.ParentTable, fk.ParentPKey));
                }
            }
            this.commandExcuter.DoCommand(string.Format("create table {0}({1})", table, string.Join(",", parts)));
            // Cleared because a schema cached under this name could have been read before the
            // table existed.
            this.ClearCache();
        }

        public override IList<string> GetTableNames()
        {
            return this.QueryNames("SELECT name FROM sys.tables", null);
        }

        public override IList<string> GetViews()
        {
            return this.QueryNames("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS", null);
        }

        public override IList<string> GetTriggers(string table)
        {
            return this.QueryNames("SELECT tr.name FROM sys.triggers tr INNER JOIN sys.tables t ON t.object_id = tr.parent_id WHERE t.name = @table", table);
        }

        /// <summary>
        /// Runs a catalog query, the table name (if any) passed as @table.
        /// </summary>
        private DataTable Query(string sql, string table)
        {
            IDbCommand command = this.dataElementFactory.NewCommand();
            command.CommandText = sql;
            // Catalog-wide queries pass null and get no parameter.
            if (table != null)
            {
                // The name is sent as a parameter value, never spliced into the SQL text.
                command.Parameters.Add(this.dataElementFactory.NewParameter("table", table, ParameterDirection.Input));
            }
            return this.commandExcuter.ExcuteQuery(command).Tables[0];
        }

        private IList<string> QueryNames(string sql, string table)
        {
            IList<string> names = new List<string>();
            foreach (DataRow row in this.Query(sql, table).Rows)
            {
                // Only the first column of each row is kept, as text; a DBNull becomes an empty
                // string.
                names.Add(row[0].ToString());
            }
            return names;
        }
    }
}
