using System;
using System.Data;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// Reads and writes the rows of one table as DataRows.
    /// </summary>
    public class TableAccesser : BaseTransactionAccesser, ITableAccesser
    {
        public TableAccesser(IDataElementFactory factory, string table, IDbTransaction trans) : base(trans) { throw new NotImplementedException(); }
        public string TableName { get { throw new NotImplementedException(); } }
        public void CommitData(DataTable dt) { throw new NotImplementedException(); }
        public void Delete(string where) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public void Insert(DataRow row) { throw new NotImplementedException(); }
        public DataSet Get(string where) { throw new NotImplementedException(); }
        public DataRow GetOne(string where) { throw new NotImplementedException(); }
        public DataTable GetEmptyTable() { throw new NotImplementedException(); }
        public int GetRecordsCount(string where) { throw new NotImplementedException(); }
        public DataRow NewRow() { throw new NotImplementedException(); }
    }
}
