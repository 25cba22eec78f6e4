using System;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// A column and its value: what an update sets, and the base of Filter.
    /// </summary>
    [Serializable]
    public class ColumnItem
    {
        public ColumnItem()
        {
        }

        public ColumnItem(string colName, object colVal)
        {
            this.ColumnName = colName;
            this.ColumnValue = colVal;
        }

        private string columnName;
        public string ColumnName
        {
            get { return this.columnName; }
            set { this.columnName = value; }
        }

        private object columnValue;
        public object ColumnValue
        {
            get { return this.columnValue; }
            set { this.columnValue = value; }
        }
    }
}
