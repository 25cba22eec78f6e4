// Stands in for SQL Server behind the project's own SqlAccesser: the accesser and its element
// factory are the project's, except that connections, commands, adapters and parameters are the
// SQLite stand-in's. Every dialect member (prefix, quoting, identity clause, type mapping) stays
// the project's SqlElementFactory's.
using System;
using System.Data;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.Stubs
{
    public class StandInSqlAccesser : SqlAccesser
    {
        public StandInSqlAccesser(DataConfiguration config) : base(config) { }
        public StandInSqlAccesser(DataConfiguration config, bool useEmit, IDBOperationLogger logger, DataBaseSchema dbSchema) : base(config, useEmit, logger, dbSchema) { }
        public StandInSqlAccesser(string connStr, int commandTimeoutInSecs, bool useEmit, IDBOperationLogger logger) : base(connStr, commandTimeoutInSecs, useEmit, logger) { }

        protected override IDataElementFactory CreateDataElementFactory(int commandTimeoutInSecs, IDBOperationLogger logger)
        {
            return new StandInSqlElementFactory(this.connectString, commandTimeoutInSecs, logger);
        }
    }

    public class StandInSqlElementFactory : SqlElementFactory
    {
        private readonly int commandTimeoutInSecs;

        public StandInSqlElementFactory(string connStr, int commandTimeoutInSecs, IDBOperationLogger logger)
            : base(connStr, commandTimeoutInSecs, logger)
        {
            this.commandTimeoutInSecs = commandTimeoutInSecs;
        }

        public override IDbCommand NewCommand()
        {
            StandInCommand command = new StandInCommand();
            command.CommandTimeout = this.commandTimeoutInSecs;
            return command;
        }

        public override IDbConnection NewConnection(string conStr)
        {
            return new StandInConnection(StandInDialect.SqlServer, conStr);
        }

        public override IDbDataAdapter NewDataAdapter()
        {
            return new StandInDataAdapter();
        }

        public override IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn)
        {
            return new StandInParameter(this.ParameterPrefix, paraName, paraValue, direction, sourceColumn);
        }

        /// <summary>An adapter whose insert / update / delete commands a StandInCommandBuilder writes
        /// at its first Update.</summary>
        public override IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans)
        {
            StandInCommand select = (StandInCommand)this.NewCommand();
            select.CommandText = queryStr;
            select.Connection = (StandInConnection)conn;
            select.Transaction = (StandInTransaction)trans;
            StandInDataAdapter adapter = new StandInDataAdapter(select);
            new StandInCommandBuilder(adapter);
            return adapter;
        }
    }
}
