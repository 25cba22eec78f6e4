// Stands in for Oracle behind the project's own OracleAccesser: the accesser and its element
// factory are the project's, except that connections, commands, adapters and parameters are the
// SQLite stand-in's (with the Oracle dialect). Every dialect member (":" prefix, quoting, sequence
// clause, type mapping) stays the project's OracleElementFactory's.
using System;
using System.Data;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.Stubs
{
    public class StandInOracleAccesser : OracleAccesser
    {
        public StandInOracleAccesser(DataConfiguration config) : base(config) { }
        public StandInOracleAccesser(DataConfiguration config, bool useEmit, IDBOperationLogger logger, DataBaseSchema dbSchema) : base(config, useEmit, logger, dbSchema) { }
        public StandInOracleAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger) : base(connStr, commandTimeoutInSecs, useEmit, logger) { }

        protected override IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            return new StandInOracleElementFactory(this.connectString, commandTimeoutInSecs, logger);
        }
    }

    public class StandInOracleElementFactory : OracleElementFactory
    {
        // The stand-in's commands and adapters serve both dialects (the connection carries the
        // dialect), so the SQL Server stand-in's factory hands them out.
        private readonly StandInSqlElementFactory standIn;

        public StandInOracleElementFactory(string connStr, int commandTimeoutInSecs, IDBOperationLogger logger)
            : base(connStr, commandTimeoutInSecs, logger)
        {
            this.standIn = new StandInSqlElementFactory(connStr, commandTimeoutInSecs, logger);
        }

        public override IDbCommand NewCommand()
        {
            return this.standIn.NewCommand();
        }

        public override IDbConnection NewConnection(string conStr)
        {
            return new StandInConnection(StandInDialect.Oracle, conStr);
        }

        public override IDbDataAdapter NewDataAdapter()
        {
            return this.standIn.NewDataAdapter();
        }

        public override IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn)
        {
            return new StandInParameter(this.ParameterPrefix, paraName, paraValue, direction, sourceColumn);
        }

        public override IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans)
        {
            return this.standIn.BuildAdapterForCommit(queryStr, conn, trans);
        }
    }
}
