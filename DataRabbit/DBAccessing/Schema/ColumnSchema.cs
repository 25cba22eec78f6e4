/*
 * Holds the facts about one column that schema accessers read from a catalog and later use to
 * write column definitions. It is a serializable set of settable properties with no checks between
 * them.
 */
using System;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// One column of a table or view.
    /// </summary>
    [Serializable]
    public class ColumnSchema
    {
        public ColumnSchema()
        {
        }

        public ColumnSchema(string columnName, Type columnType)
        {
            this.ColumnName = columnName;
            this.ColumnType = columnType;
        }

        private string columnName;
        public string ColumnName
        {
            get { return this.columnName; }
            set { this.columnName = value; }
        }

        private Type columnType;
        public Type ColumnType
        {
            get { return this.columnType; }
            set { this.columnType = value; }
        }

        /// <summary>
        /// 0 means no known limit. SqlSchemaAccesser reads a null catalog length as 0, and
        /// CreateTable writes max for any value not above 0.
        /// </summary>
        private int maxLength;
        public int MaxLength
        {
            get { return this.maxLength; }
            set { this.maxLength = value; }
        }

        /// <summary>
        /// Columns allow null unless set otherwise; CreateTable adds "not null" only when this is
        /// false.
        /// </summary>
        private bool allowNull = true;
        public bool AllowNull
        {
            get { return this.allowNull; }
            set { this.allowNull = value; }
        }

        private bool isPrimaryKey;
        public bool IsPrimaryKey
        {
            get { return this.isPrimaryKey; }
            set { this.isPrimaryKey = value; }
        }

        private bool autoIncreased;
        public bool AutoIncreased
        {
            get { return this.autoIncreased; }
            set { this.autoIncreased = value; }
        }

        /// <summary>
        /// Marks SQL Server timestamp (rowversion) columns, which are byte[] too, so BlobColumnList
        /// can leave them out.
        /// </summary>
        private bool isTimestamp;
        public bool IsTimestamp
        {
            get { return this.isTimestamp; }
            set { this.isTimestamp = value; }
        }

        private string comment;
        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }
    }
}
