/*
 * Implements IDBOperationLogger with members that have no effect. The flag setters ignore their
 * value and every log method discards its arguments, so a caller can pass it wherever a logger is
 * required.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// The logger used when none is given: it records nothing.
    /// </summary>
    public class EmptyDBOperationLogger : IDBOperationLogger
    {
        public bool LogAllActionEnabled
        {
            set { }
        }

        public void LogAllAction(string cmdText)
        {
        }

        public bool LogBusinessOrderEnabled
        {
            set { }
        }

        public void LogBusinessOrder(IList<string> tableList)
        {
        }

        public void LogException(Exception ee, string methodName, string cmdText, IDataParameterCollection parameters)
        {
        }
    }
}
