using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// Runs stored procedures with input and output parameters.
    /// </summary>
    public class SPAccesser : BaseTransactionAccesser, ISPAccesser
    {
        public SPAccesser(IDataElementFactory factory, IDbTransaction trans) : base(trans) { throw new NotImplementedException(); }
        public void ExcuteNoneQuery(string spName, IList<SPParameter> parms, out IDictionary<string, Object> outVals) { throw new NotImplementedException(); }
        public DataSet ExcuteQuery(string spName, IList<SPParameter> parms, out IDictionary<string, Object> outVals) { throw new NotImplementedException(); }
    }
}
