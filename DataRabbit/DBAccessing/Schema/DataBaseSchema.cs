using System;
using System.Collections.Generic;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// The schemas of every table and view of one database, as the entity generator writes them
    /// to a file and TransactionScopeFactory reads them back.
    /// </summary>
    [Serializable]
    public class DataBaseSchema
    {
        private IDictionary<string, DataSchema> tables = new Dictionary<string, DataSchema>(StringComparer.OrdinalIgnoreCase);
        private IDictionary<string, DataSchema> views = new Dictionary<string, DataSchema>(StringComparer.OrdinalIgnoreCase);

        public IDictionary<string, DataSchema> Tables
        {
            get { return this.tables; }
        }

        public IDictionary<string, DataSchema> Views
        {
            get { return this.views; }
        }
    }
}
