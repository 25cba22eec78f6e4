using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ESBasic;

using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Relation
{ 
    /// <summary>
    /// 表访问器
    /// </summary>
    public interface ITableAccesser : ITransactionAccesser
    {
        /// <summary>
        /// 所操作的表
        /// </summary>
        string TableName{get;}

        /// <summary>
        /// 将dt中的所有记录全部提交到数据库（dt中可能包含了删除、修改、添加等操作过的记录）。
        /// </summary>
        void CommitData(DataTable dt);
       
        /// <summary>
        /// The where text goes into the statement as written; an empty condition may remove every
        /// row, as Clear does.
        /// </summary>
        void Delete(string where);

        /// <summary>
        /// 清空表中所有数据
        /// </summary>
        void Clear();

        /// <summary>
        /// 将记录插入数据库。
        /// 请使用DataTable.NewRow()；或者使用ITableAccesser.GetEmptyTable来得到新DataRow。
        /// 不能单独使用不确定列名的new DataRow()来添加。
        /// </summary>
        void Insert(DataRow row);

        /// <summary>
        /// 根据WHERE返回数据集。
        /// </summary>
        DataSet Get(string where);

        /// <summary>
        /// 获得满足条件的第一条记录；如果没有，则返回null
        /// </summary>
        DataRow GetOne(string where); 
        
        /// <summary>
        /// 得到表的数据架构。
        /// </summary>
        DataTable GetEmptyTable();

        /// <summary>
        /// 根据满足某条件的记录数
        /// </summary>
        int GetRecordsCount(string where);

        /// <summary>
        /// 根据表架构，得到一条新记录
        /// </summary>
        DataRow NewRow();
    }

    /// <summary>
    /// 关系查询器
    /// </summary>
    public interface IRelationAccesser : ITransactionAccesser
    {
        /// <summary>
        /// Runs a statement that returns no rows; use DoQuery when results are needed.
        /// </summary>
        void DoCommand(string command);
        DataSet DoQuery(string query);
        /// <summary>
        /// Parameters in regularQuery are named with paraPrefix, and paraValues maps each name to
        /// its value.
        /// </summary>
        DataSet ExcuteRegularQuery(string regularQuery, string paraPrefix, IDictionary<string, Object> paraValues);

        /// <summary>
        /// Returns only the first column of the first row of the result.
        /// </summary>
        object DoScalar(string query);
    }

    /// <summary>
    /// SP执行器
    /// </summary>
    public interface ISPAccesser : ITransactionAccesser
    {
        /// <summary>
        /// 执行NonSP,outVals中返回SP的输出参数的值。
        /// </summary>
        void ExcuteNoneQuery(string spName, IList<SPParameter> parms, out IDictionary<string, Object> outVals);

        /// <summary>
        ///  执行查询SP,outVals中返回SP的输出参数的值。
        /// </summary>
        DataSet ExcuteQuery(string spName, IList<SPParameter> parms,out IDictionary<string, Object> outVals);
    }

    /// <summary>
    /// 分页器管理接口。
    /// </summary>
    public interface IPagerManager
    {
        /// <summary>
        /// 根据参数初始化分页器。
        /// </summary>
        void Initialize(IDataElementFactory factory, PagerParameters paras);

        /// <summary>
        /// 根据页索引获得页记录。页码从0开始。
        /// </summary>
        DataTable GetPage(int index);

        /// <summary>
        /// 数据项总数
        /// </summary>
        int ItemCount { get;}

        /// <summary>
        /// 总页数。
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// 缓存数据条目数。
        /// </summary>
        int CacherSize { get; }
    }
}
