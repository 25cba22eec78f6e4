/*
 * Collects a table's or view's columns and foreign keys in insertion order, and works out key
 * facts from the column flags on every read. Nothing is cached: PrimaryKey, PKeyList,
 * AutoIncreasedColumn and BlobColumnList each walk the column list anew, so a change to a
 * ColumnSchema shows up at once. Duplicate column names are not rejected, and lookups return the
 * first match.
 */
using System;
using System.Collections.Generic;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// The columns and foreign keys of one table or view. Column names match ignoring case.
    /// </summary>
    [Serializable]
    public class DataSchema
    {
        private IList<ColumnSchema> columnSchemaList = new List<ColumnSchema>();
        private IList<ForeignKey> foreignKeyList = new List<ForeignKey>();

        /// <summary>
        /// The live list is returned, so callers can add or remove columns without going through
        /// AddColumnSchema.
        /// </summary>
        public IList<ColumnSchema> ColumnSchemaList
        {
            get { return this.columnSchemaList; }
        }

        public IList<ForeignKey> ForeignKeyList
        {
            get { return this.foreignKeyList; }
        }

        public void AddColumnSchema(ColumnSchema column)
        {
            this.columnSchemaList.Add(column);
        }

        public void AddForeignKey(ForeignKey fkey)
        {
            this.foreignKeyList.Add(fkey);
        }

        public ColumnSchema GetColumnSchema(string columnName)
        {
            // Linear scan; of two columns that differ only in case, the earlier one is returned.
            foreach (ColumnSchema column in this.columnSchemaList)
            {
                if (string.Equals(column.ColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }

        public bool Contains(string columnName)
        {
            return this.GetColumnSchema(columnName) != null;
        }

        /// <summary>
        /// The name of the auto-increased (identity) column, or null.
        /// </summary>
        public string AutoIncreasedColumn
        {
            get
            {
                // If several columns are flagged, only the first in list order is reported.
                foreach (ColumnSchema column in this.columnSchemaList)
                {
                    if (column.AutoIncreased)
                    {
                        return column.ColumnName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The byte[] columns that are not timestamps.
        /// </summary>
        public IList<string> BlobColumnList
        {
            get
            {
                IList<string> list = new List<string>();
                foreach (ColumnSchema column in this.columnSchemaList)
                {
                    if (column.ColumnType == typeof(byte[]) && !column.IsTimestamp)
                    {
                        list.Add(column.ColumnName);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The primary key's column names, in column order.
        /// </summary>
        public IList<string> PKeyList
        {
            // Builds a new PrimaryKey on each read; the list is empty when no column is flagged.
            get { return this.PrimaryKey.KeyColumnList; }
        }

        public PrimaryKey PrimaryKey
        {
            get
            {
                // Key columns follow column list order, e.g. columns (B key, A, C key) give [B,
                // C].
                PrimaryKey pKey = new PrimaryKey();
                foreach (ColumnSchema column in this.columnSchemaList)
                {
                    if (column.IsPrimaryKey)
                    {
                        pKey.AddSubKey(column.ColumnName);
                    }
                }
                return pKey;
            }
        }
    }
}
