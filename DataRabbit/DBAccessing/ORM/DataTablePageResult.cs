/*
 * Holds one page of query results as a DataTable, together with extra aggregate values that were
 * queried with the page, each stored under a name. The dictionary is never null after
 * construction, because the two-argument constructor substitutes an empty one for null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// 以DataTable返回实体的分页查询结果.
    /// </summary>
    [Serializable]
    public class DataTablePageResult
    {
        /// <summary>
        /// 其中保存了分页查询时额外查询出来的聚合数据.
        /// </summary>
        public IDictionary<string, object> CarriedAggregateQueryResult
        {
            get { return this.dicCarriedAggregateQueryResult; }
        }

        public Object GetAggregateQueryResult(string carriedItemName)
        {
            // With the default Dictionary, a name that was never stored throws
            // KeyNotFoundException rather than returning null.
            return this.dicCarriedAggregateQueryResult[carriedItemName];
        }
        IDictionary<string, object> dicCarriedAggregateQueryResult = new Dictionary<string, object>();
        public DataTablePageResult() { }
        public DataTablePageResult(DataTable _page) : this(_page, null) { }
        public DataTablePageResult(DataTable _page, IDictionary<string, object> dic)
        {
            this.page = _page;
            // A dictionary passed in is kept by reference, so later AddAggregateQueryResult calls
            // also change the caller's object.
            this.dicCarriedAggregateQueryResult = dic == null ? new Dictionary<string, object>() : dic;
        }
        
        
        public void AddAggregateQueryResult(string carriedItemName, object result)
        {            
            // Add throws on a name that is already present, so each aggregate name can be stored
            // only once.
            this.dicCarriedAggregateQueryResult.Add(carriedItemName, result);

        }
       
        public DataTable Page
        {
            get { return page; }
            set { this.page = value; }
        }
        DataTable page = null;
    }
}
