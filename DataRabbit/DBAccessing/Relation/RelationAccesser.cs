/*
 * Runs raw SQL text, parameterised queries and scalar commands through a CommandExcuter built with
 * the factory and the transaction passed to the constructor. The same transaction is also kept by
 * the base class for InTransaction.
 */
namespace DataRabbit.DBAccessing.Relation
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using DataRabbit.DBAccessing.Core;

    public class RelationAccesser : BaseTransactionAccesser ,IRelationAccesser, ITransactionAccesser
    {
        private IDataElementFactory dataElementFactory;
        private ICommandExcuter commandExcuter;

        public RelationAccesser(IDataElementFactory factory,IDbTransaction trans):base(trans)
		{
			this.dataElementFactory = factory;
		    commandExcuter = new  DataRabbit.DBAccessing.Core.CommandExcuter(factory,trans);
		}

        #region IRelationAccesser 成员

        public void DoCommand(string commandStr)
        {
            commandExcuter.DoCommand(commandStr);
        }

        public DataSet DoQuery(string queryStr)
        {
            return commandExcuter.DoQuery(queryStr);
        }

        public DataSet ExcuteRegularQuery(string regularQuery, string paraPrefix,IDictionary<string,object> paraValues)
        {            
            // Swaps every occurrence of the caller's prefix for the provider's prefix. For
            // example, with paraPrefix "$" the text "$id" becomes the provider prefix followed by
            // "id". The swap is plain text replacement across the whole query.
            string newRegularQuery = regularQuery.Replace(paraPrefix, this.dataElementFactory.ParameterPrefix);
            IDbCommand cmd = this.dataElementFactory.NewCommand();
            cmd.CommandText = newRegularQuery;
            foreach (string paraName in paraValues.Keys)
            {
                // Dictionary keys are passed to NewParameter unchanged. Values are bound as input
                // parameters rather than written into the SQL text.
                IDataParameter para = this.dataElementFactory.NewParameter(paraName, paraValues[paraName], ParameterDirection.Input);
                cmd.Parameters.Add(para);
            }
            return commandExcuter.ExcuteQuery(cmd);           
        }

        #endregion

        /// <summary>
        /// 应用场景：INSERT、UPDATE、DELETE命令的执行；存储过程的执行；“select  count(*) from xxx where xxx=xxx”之类的执行。
        /// </summary>
        /// <param name="query">查询字符串</param>
        /// <returns>对于INSERT、UPDATE、DELETE语句返回的是影响的行数；对于“select  count(*) from xxx where xxx=xxx”语句执行是返回的count(*)的值，null。</returns>
        public object DoScalar(string query)
        {
            return commandExcuter.DoScalar(query);
        }

    }
}
