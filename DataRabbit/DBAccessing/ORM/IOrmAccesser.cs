using System.Collections.Generic;
using System.Data;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Orm的访问器。
    /// </summary>
    public interface IOrmAccesser<TEntity> : ITransactionAccesser
    {
        string TableName { get; }
        void Insert(TEntity entity);
        void BatchInsert(IList<TEntity> entityList);

        /// <summary>
        /// 根据实体，拼Update语句。
        /// </summary>
        void Update(TEntity entity);

        void Update(IList<ColumnItem> columnItems, params Filter[] conditions);

        /// <summary>
        /// Single-column form of the list overload above.
        /// </summary>
        void Update(ColumnItem columnItem, params Filter[] conditions);

        void Update(IList<ColumnItem> columnItems, IFilterTree conditionTree);

        /// <summary>
        /// 删除满足条件的所有实体。
        /// </summary>
        void Delete(params Filter[] conditions);

        void Delete(IFilterTree conditionTree);

        void Delete(TEntity entity);

        /// <summary>
        /// 获取满足条件的一个对象。
        /// </summary>
        TEntity GetOne(params Filter[] conditions);

        TEntity GetOne(IFilterTree conditionTree);

        IList<TEntity> GetMuch(params Filter[] conditions);

        IList<TEntity> GetMuch(IFilterTree conditionTree);

        /// <summary>
        /// Leaves large binary fields unloaded; LoadBlob fills them for one entity afterwards.
        /// </summary>
        IList<TEntity> GetMuchWithoutBlob(IFilterTree conditionTree);

        void LoadBlob(TEntity entity);

        IList<TEntity> GetAll();

        DataSet GetDataSet(IFilterTree conditionTree, params string[] columns);

        DataSet GetDataSet(params Filter[] conditions);

        /// <summary>
        /// Maximum over the whole table; the two overloads below restrict it by conditions.
        /// </summary>
        object GetMaxField(string fieldName);

        object GetMaxField(string fieldName, params Filter[] conditions);

        object GetMaxField(string fieldName, IFilterTree conditionTree);

        bool IsEntityExistInDB(TEntity entity);

        /// <summary>
        /// The aggregate of column over the rows that match all conditions; Count ignores column.
        /// </summary>
        T GetAggregateValue<T>(AggregateQueryType aggregateType, string column, params Filter[] conditions);

        /// <summary>
        /// Each distinct value of column among the rows that match all conditions.
        /// </summary>
        IList<T> GetDistinctList<T>(string column, params Filter[] conditions);

        /// <summary>
        /// One page (pageIndex from 0) of the matching rows ordered by orderField; totalCount is
        /// the number of all matching rows.
        /// </summary>
        TEntity[] GetPage(int pageSize, int pageIndex, string orderField, bool ascending, out int totalCount, params Filter[] conditions);

        ParentType GetParent<ParentType>(TEntity entity);

        /// <summary>
        /// fkeyName picks which foreign key to follow; GetParent takes no key name.
        /// </summary>
        ForeignerType GetForeigner<ForeignerType>(TEntity entity, string fkeyName);

        //找到所有孩子。
        IList<ChildType> GetChildList<ChildType>(TEntity entity);

        /// <summary>
        /// Same children as GetChildList, returned as a DataSet instead of entities.
        /// </summary>
        DataSet GetChildDataSet<ChildType>(TEntity entity);
    }
}
