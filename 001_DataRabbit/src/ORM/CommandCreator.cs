using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Builds the parameterized commands of the ORM in the factory's dialect.
    /// </summary>
    public class CommandCreator : ICommandCreator
    {
        public CommandCreator(IDataElementFactory factory, IORMappingContainer container) { throw new NotImplementedException(); }
        public IDbCommand CreateDeleteCommand(IFilterTree conditionTree, DataSchema schema, string tableName) { throw new NotImplementedException(); }
        public IDbCommand CreateDeleteCommand<TEntity>(TEntity entity, DataSchema schema, string tableName) { throw new NotImplementedException(); }
        public IDbCommand CreateQueryCommand(IFilterTree conditionTree, DataSchema schema, string tableName, IsolationLevel isoLevel, params string[] columns) { throw new NotImplementedException(); }
        public IDbCommand CreateQueryMaxCommand(IFilterTree tree, DataSchema schema, string tableName, string maxField) { throw new NotImplementedException(); }
        public IDbCommand CreateInsertCommand<TEntity>(string table, DataSchema schema, TEntity entity) { throw new NotImplementedException(); }
        public string CreateBatchInsertCommandText<TEntity>(string table, DataSchema schema, IList<TEntity> entityList) { throw new NotImplementedException(); }
        public IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, TEntity entity) { throw new NotImplementedException(); }
        public IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, IList<string> dirtyColumnList, TEntity entity) { throw new NotImplementedException(); }
        public IDbCommand CreateUpdateCommand(string table, DataSchema schema, IList<ColumnItem> columnItems, IFilterTree conditionTree) { throw new NotImplementedException(); }
        public IList<Filter> GetPkeyFiltersByEntity<TEntity>(TEntity entity, DataSchema schema) { throw new NotImplementedException(); }
        public string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn) { throw new NotImplementedException(); }
    }
}
