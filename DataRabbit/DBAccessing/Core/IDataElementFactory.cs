/*
 * Gathers the provider-specific ADO.NET pieces, such as commands, connections, adapters and
 * parameters, and the mapping of CLR types to database types, so callers can build SQL without
 * naming a provider.
 */
using System;
using System.Data;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Core
{
	/// <summary>
	/// 数据库操作的工厂类，负责产生所有跟数据库有关的对象
	/// </summary>
	public interface IDataElementFactory
	{
        IDbCommand NewCommand();
        IDbConnection NewConnection(string conStr);
        IDbConnection NewConnection();        

        IDbDataAdapter NewDataAdapter();
        /// <summary>
        /// Put in front of parameter names in SQL text; Filter uses it to build its placeholders.
        /// </summary>
        string ParameterPrefix { get; }
        string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn);
        IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction, Type paraType, string sourceColumn);
        IDbDataParameter NewParameter(string paraName, object paraValue, ParameterDirection direction);
        IDbDataParameter NewParameter(ColumnSchema schema, object paraValue);
        object ConvertToLocalDbType(Type t);
        string ConvertToLocalDbTypeString(Type t);
        string FormatFiledSafely(string filed);
        IDbDataAdapter BuildAdapterForCommit(string queryStr, IDbConnection conn, IDbTransaction trans);

        IDBOperationLogger DBOperationLogger { get; }
    }
}
