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

        public string ColumnName { get; set; }

        public Type ColumnType { get; set; }

        public int MaxLength { get; set; }

        private bool allowNull = true;
        public bool AllowNull
        {
            get { return this.allowNull; }
            set { this.allowNull = value; }
        }

        public bool IsPrimaryKey { get; set; }

        public bool AutoIncreased { get; set; }

        public bool IsTimestamp { get; set; }

        public string Comment { get; set; }
    }
}
