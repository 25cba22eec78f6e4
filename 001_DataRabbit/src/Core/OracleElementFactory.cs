using System;
using System.Data;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// Oracle's objects and dialect (OracleClient).
    /// </summary>
    public class OracleElementFactory : IDataElementFactory
    {
        public OracleElementFactory(string connStr, int commandTimeoutInSecs, IDBOperationLogger logger) { throw new NotImplementedException(); }
        public virtual IDbCommand NewCommand() { throw new NotImplementedException(); }
        public virtual IDbConnection NewConnection(string conStr) { throw new NotImplementedException(); }
        public IDbConnection NewConnection() { throw new NotImplementedException(); }
        public virtual IDbDataAdapter NewDataAdapter() { throw new NotImplementedException(); }
        public string ParameterPrefix { get { throw new NotImplementedException(); } }
        public string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn) { throw new NotImplementedException(); }
        public virtual IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn) { throw new NotImplementedException(); }
        public IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction) { throw new NotImplementedException(); }
        public IDbDataParameter NewParameter(ColumnSchema schema, object paraValue) { throw new NotImplementedException(); }
        public object ConvertToLocalDbType(Type t) { throw new NotImplementedException(); }
        public string ConvertToLocalDbTypeString(Type t) { throw new NotImplementedException(); }
        public string FormatFiledSafely(string filed) { throw new NotImplementedException(); }
        public virtual IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans) { throw new NotImplementedException(); }
        public IDBOperationLogger DBOperationLogger { get { throw new NotImplementedException(); } }
    }
}
