/*
 * Declares how ADO.NET commands for delete, query, paged query, max, insert, batch insert and
 * update are built from a DataSchema and a table name, plus either filter trees or entity objects.
 * The entity overloads are generic over TEntity, so one creator can serve any entity type.
 */
using System.Data;
using System.Collections;
using System.Collections.Generic;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// 创建DbCommand的接口。
    /// </summary>
    public interface ICommandCreator
    {
        /// <summary>
        /// 产生DbCommand，是Delete类型的。
        /// </summary>
        IDbCommand CreateDeleteCommand(IFilterTree conditionTree, DataSchema schema, string tableName);

        /// <summary>
        /// Entity-based delete: unlike the filter-tree overload, the rows to remove are identified
        /// from the entity itself.
        /// </summary>
        IDbCommand CreateDeleteCommand<TEntity>(TEntity entity, DataSchema schema, string tableName);

        /// <summary>
        /// 产生DbCommand，是Query类型的。
        /// </summary>
        /// <param name="isoLevel">SqlServer有这个参数。对于Oracle这个参数没有用，因为没法set。</param>
        IDbCommand CreateQueryCommand(IFilterTree conditionTree, DataSchema schema, string tableName, IsolationLevel isoLevel, params string[] columns);

        /// <summary>
        /// One page (pageIndex from 0) of the rows that match conditionTree, ordered by orderField.
        /// </summary>
        IDbCommand CreatePageQueryCommand(IFilterTree conditionTree, DataSchema schema, string tableName, IsolationLevel isoLevel, int pageSize, int pageIndex, string orderField, bool ascending);

        /// <summary>
        /// Builds a command that selects the maximum of maxField over the rows matching tree.
        /// </summary>
        IDbCommand CreateQueryMaxCommand(IFilterTree tree, DataSchema schema, string tableName, string maxField);

        /// <summary>
        /// 产生DbCommand，是Insert类型的。
        /// </summary>
        IDbCommand CreateInsertCommand<TEntity>(string table, DataSchema schema, TEntity entity);

        /// <summary>
        /// Returns only command text, not an IDbCommand, for the entities in entityList.
        /// </summary>
        string CreateBatchInsertCommandText<TEntity>(string table, DataSchema schema, IList<TEntity> entityList);

        IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, TEntity entity);

        /// <summary>
        /// Takes dirtyColumnList, the names of the columns to update, instead of writing all
        /// columns.
        /// </summary>
        IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, IList<string> dirtyColumnList, TEntity entity);

        /// <summary>
        /// Sets columnItems on the rows matching conditionTree, with no entity needed.
        /// </summary>
        IDbCommand CreateUpdateCommand(string table, DataSchema schema, IList<ColumnItem> columnItems, IFilterTree conditionTree);

        /// <summary>
        /// 根据Entity对象得到主键Fitler列表。
        /// </summary>
        IList<Filter> GetPkeyFiltersByEntity<TEntity>(TEntity entity, DataSchema schema);
        /// <summary>
        /// Returns SQL text, not a command, naming autoIncreasedColumn.
        /// </summary>
        string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn);
    }
}
