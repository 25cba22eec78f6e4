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
            this.FieldAlias = fieldAlias;
            this.WhereStr = whereStr;
            this.PageSize = pageSize;
            this.CacherSize = cacherSize;
            this.Ascending = ascending;
        }

        public string Table { get; set; }

        public string PKey { get; set; }

        public string[] Fields { get; set; }

        public string[] FieldAlias { get; set; }

        public string WhereStr { get; set; }

        public int PageSize { get; set; }

        public int CacherSize { get; set; }

        private bool ascending = true;
        public bool Ascending
        {
            get { return this.ascending; }
            set { this.ascending = value; }
        }
    }
}
