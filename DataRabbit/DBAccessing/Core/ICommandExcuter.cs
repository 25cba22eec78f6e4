using System.Data;
using ESBasic;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// IDBCommand的执行者
    /// </summary>
    public interface ICommandExcuter
    {
        /// <summary>
        /// The IDbCommand overloads run prepared commands with their parameters. The Do overloads
        /// take plain SQL text, so any values must already be in it.
        /// </summary>
        bool InTransaction { get;}

        #region 命令执行功能（非Command类型）

        /// <summary>
        /// 执行IDbCommand
        /// </summary>
        /// <param name="command">idboperation</param>
        void ExcuteCommand(IDbCommand command);

        DataSet ExcuteQuery(IDbCommand command);

        object ExecuteScalar(IDbCommand command);

        #endregion

        #region 语句执行功能

        /// <summary>
        /// 执行命令，无返回结果的
        /// </summary>
        /// <param name="command">给定的搜索语句 </param>
        void DoCommand(string command);

        /// <summary>
        /// 查询类型的语句
        /// </summary>
        /// <param name="query">给定的查询语句</param>
        /// <returns>返回获得的DataSet</returns>
        DataSet DoQuery(string query);

        /// <summary>
        /// 查询标量语句
        /// </summary>
        /// <param name="query">给定的查询语句</param>
        /// <returns>返回第一行第一列的值</returns>
        object DoScalar(string query);

        #endregion 

        #region 构造表的功能

        /// <summary>
        /// 返回只带有结构的表
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>只带有结构的table</returns>
        DataTable GetEmptyTable(string tableName);
        #endregion
    }
}
