/*
 * Receives reports from database code of three kinds: the text of each SQL command, the tables one
 * business operation touched, and failures with method name, command text and parameters.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// 数据库操作异常记录器接口
    /// </summary>
    public interface IDBOperationLogger
    {
        #region 执行所有SQL语句
        
        /// <summary>
        /// Write-only switch for LogAllAction; the interface gives no way to read it back.
        /// </summary>
        bool LogAllActionEnabled { set;}

        /// <summary>
        /// 长日志执行的SQL
        /// </summary>
        /// <param name="cmdText">SQL文本</param>
        void LogAllAction(string cmdText);
        #endregion

        #region 执行业务顺序

        bool LogBusinessOrderEnabled { set; }

        /// <summary>
        /// 记录一次业务执行所涉及的表
        /// </summary>
        void LogBusinessOrder(IList<string> tableList);

        #endregion

        #region  记录异常

        /// <summary>
        /// 记录错误信息
        /// </summary>
        void LogException(Exception ee, string methodName,string cmdText, IDataParameterCollection parameters);

        #endregion
    }
}
