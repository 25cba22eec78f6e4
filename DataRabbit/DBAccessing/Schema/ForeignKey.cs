/*
 * Names a single-column link from this table's column to a column of a parent table.
 * SqlSchemaAccesser fills it from the catalog and writes it back as its own FOREIGN KEY clause, so
 * a composite key appears as one ForeignKey per column.
 */
using System;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// A foreign key column (Name) that references ParentPKey of ParentTable.
    /// </summary>
    [Serializable]
    public class ForeignKey
    {
        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private string parentTable;
        public string ParentTable
        {
            get { return this.parentTable; }
            set { this.parentTable = value; }
        }

        private string parentPKey;
        public string ParentPKey
        {
            get { return this.parentPKey; }
            set { this.parentPKey = value; }
        }
    }
}
