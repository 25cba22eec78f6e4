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

        public string ColumnName { get; set; }

        public object ColumnValue { get; set; }
    }
}
