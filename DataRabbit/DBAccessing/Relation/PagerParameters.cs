/*
 * Holds the settings of one paged query in plain get/set properties. The constructor assigns all
 * of them, and any of them can be changed later. An IPagerManager reads them to build its queries.
 */
namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// What an IPagerManager pages: the table, its key, the fields (with optional aliases), an
    /// optional "where ..." clause, the page size and how many pages to cache.
    /// </summary>
    public class PagerParameters
    {
        public PagerParameters(string table, string pKey, string[] fields, string[] fieldAlias, string whereStr, int pageSize, int cacherSize, bool ascending)
        {
            this.Table = table;
            this.PKey = pKey;
            this.Fields = fields;
            // Stored as given, with no check here that it has as many entries as Fields.
            this.FieldAlias = fieldAlias;
            // Kept as a raw string and not parsed or validated here.
            this.WhereStr = whereStr;
            this.PageSize = pageSize;
            // Not tied to PageSize; the two are set independently.
            this.CacherSize = cacherSize;
            this.Ascending = ascending;
        }

        private string table;
        public string Table
        {
            get { return this.table; }
            set { this.table = value; }
        }

        private string pKey;
        public string PKey
        {
            get { return this.pKey; }
            set { this.pKey = value; }
        }

        private string[] fields;
        public string[] Fields
        {
            get { return this.fields; }
            set { this.fields = value; }
        }

        private string[] fieldAlias;
        public string[] FieldAlias
        {
            get { return this.fieldAlias; }
            set { this.fieldAlias = value; }
        }

        private string whereStr;
        public string WhereStr
        {
            get { return this.whereStr; }
            set { this.whereStr = value; }
        }

        private int pageSize;
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        private int cacherSize;
        public int CacherSize
        {
            get { return this.cacherSize; }
            set { this.cacherSize = value; }
        }

        /// <summary>
        /// The constructor always assigns this field, so the true initializer only matters before
        /// the constructor body runs.
        /// </summary>
        private bool ascending = true;
        public bool Ascending
        {
            get { return this.ascending; }
            set { this.ascending = value; }
        }
    }
}
