using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// The ORM accesser of one entity type: its table is the entity's simple class name unless a
    /// source table name is given.
    /// </summary>
    public class OrmAccesser<TEntity> : BaseTransactionAccesser, IOrmAccesser<TEntity>, IEntityQuerist<TEntity>, IEntityModifier<TEntity>
    {
        public OrmAccesser(IDataSchemaAccesser schemaAccesser, IDataElementFactory factory, IDbTransaction trans, IsolationLevel isoLevel, ICommandCreator creator, IORMappingContainer container, string sourceTableName) : base(trans, isoLevel) { throw new NotImplementedException(); }
        public string TableName { get { throw new NotImplementedException(); } }
        public void Insert(TEntity entity) { throw new NotImplementedException(); }
        public void BatchInsert(IList<TEntity> entityList) { throw new NotImplementedException(); }
        public void Update(TEntity entity) { throw new NotImplementedException(); }
        public void Update(IList<ColumnItem> columnItems, params Filter[] conditions) { throw new NotImplementedException(); }
        public void Update(ColumnItem columnItem, params Filter[] conditions) { throw new NotImplementedException(); }
        public void Update(IList<ColumnItem> columnItems, IFilterTree conditionTree) { throw new NotImplementedException(); }
        public void Delete(params Filter[] conditions) { throw new NotImplementedException(); }
        public void Delete(IFilterTree conditionTree) { throw new NotImplementedException(); }
        public void Delete(TEntity entity) { throw new NotImplementedException(); }
        public TEntity GetOne(params Filter[] conditions) { throw new NotImplementedException(); }
        public TEntity GetOne(IFilterTree conditionTree) { throw new NotImplementedException(); }
        public IList<TEntity> GetMuch(params Filter[] conditions) { throw new NotImplementedException(); }
        public IList<TEntity> GetMuch(IFilterTree conditionTree) { throw new NotImplementedException(); }
        public IList<TEntity> GetMuchWithoutBlob(IFilterTree conditionTree) { throw new NotImplementedException(); }
        public void LoadBlob(TEntity entity) { throw new NotImplementedException(); }
        public IList<TEntity> GetAll() { throw new NotImplementedException(); }
        public DataSet GetDataSet(IFilterTree conditionTree, params string[] columns) { throw new NotImplementedException(); }
        public DataSet GetDataSet(params Filter[] conditions) { throw new NotImplementedException(); }
        public object GetMaxField(string fieldName) { throw new NotImplementedException(); }
        public object GetMaxField(string fieldName, params Filter[] conditions) { throw new NotImplementedException(); }
        public object GetMaxField(string fieldName, IFilterTree conditionTree) { throw new NotImplementedException(); }
        public bool IsEntityExistInDB(TEntity entity) { throw new NotImplementedException(); }
        public T GetAggregateValue<T>(AggregateQueryType aggregateType, string column, params Filter[] conditions) { throw new NotImplementedException(); }
        public IList<T> GetDistinctList<T>(string column, params Filter[] conditions) { throw new NotImplementedException(); }
        public TEntity[] GetPage(int pageSize, int pageIndex, string orderField, bool ascending, out int totalCount, params Filter[] conditions) { throw new NotImplementedException(); }
        public ParentType GetParent<ParentType>(TEntity entity) { throw new NotImplementedException(); }
        public ForeignerType GetForeigner<ForeignerType>(TEntity entity, string fkeyName) { throw new NotImplementedException(); }
        public IList<ChildType> GetChildList<ChildType>(TEntity entity) { throw new NotImplementedException(); }
        public DataSet GetChildDataSet<ChildType>(TEntity entity) { throw new NotImplementedException(); }
    }
}
