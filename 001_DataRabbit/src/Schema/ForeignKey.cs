using System;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// A foreign key column (Name) that references ParentPKey of ParentTable.
    /// </summary>
    [Serializable]
    public class ForeignKey
    {
        public string Name { get; set; }

        public string ParentTable { get; set; }

        public string ParentPKey { get; set; }
    }
}
