using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// Reads and changes the schema of a SQL Server database through its catalog views.
    /// </summary>
    public class SqlSchemaAccesser : BaseSchemaAccesser
    {
        public SqlSchemaAccesser(IDataElementFactory factory, IDbTransaction trans)
            : base(factory, trans)
        {
        }

        public override DataSchema DoGetDataSchema(string table) { throw new NotImplementedException(); }

        public override void CreateTable(string table, DataSchema schema, bool createFKeys) { throw new NotImplementedException(); }

        public override IList<string> GetTableNames() { throw new NotImplementedException(); }

        public override IList<string> GetViews() { throw new NotImplementedException(); }

        public override IList<string> GetTriggers(string table) { throw new NotImplementedException(); }
    }
}
