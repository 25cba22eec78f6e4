/*
 * Runs a stored procedure inside this accesser's transaction, or with none, and reports its output
 * values. Each call builds a fresh command from the SPParameter list and hands it to a
 * CommandExcuter made from the same factory and transaction. It then reads back every non-input
 * parameter by position once the procedure has run. The order of the parameter list is therefore
 * what ties each returned value to its name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// Runs stored procedures with input and output parameters.
    /// </summary>
    public class SPAccesser : BaseTransactionAccesser, ISPAccesser
    {
        private IDataElementFactory dataElementFactory;
        private ICommandExcuter commandExcuter;

        public SPAccesser(IDataElementFactory factory, IDbTransaction trans) : base(trans)
        {
            this.dataElementFactory = factory;
            // Built from the same factory and transaction as this accesser, so stored procedures
            // run under the transaction it was given.
            this.commandExcuter = new CommandExcuter(factory, trans);
        }

        public void ExcuteNoneQuery(string spName, IList<SPParameter> parms, out IDictionary<string, Object> outVals)
        {
            IDbCommand command = this.CreateCommand(spName, parms);
            this.commandExcuter.ExcuteCommand(command);
            // Out values are read only after execution, because ADO.NET providers fill output and
            // return-value parameters once the command has run.
            outVals = this.GetOutValues(command, parms);
        }

        public DataSet ExcuteQuery(string spName, IList<SPParameter> parms, out IDictionary<string, Object> outVals)
        {
            IDbCommand command = this.CreateCommand(spName, parms);
            DataSet ds = this.commandExcuter.ExcuteQuery(command);
            outVals = this.GetOutValues(command, parms);
            return ds;
        }

        private IDbCommand CreateCommand(string spName, IList<SPParameter> parms)
        {
            IDbCommand command = this.dataElementFactory.NewCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = spName;
            // Parameters are added in list order, and GetOutValues relies on command.Parameters[i]
            // being the parameter built from parms[i].
            foreach (SPParameter parm in parms)
            {
                command.Parameters.Add(this.dataElementFactory.NewParameter(parm.Name, parm.Value, parm.Direction, parm.ParaType, null));
            }
            return command;
        }

        /// <summary>
        /// The values of every parameter that is not input only, keyed by SPParameter.Name.
        /// </summary>
        private IDictionary<string, Object> GetOutValues(IDbCommand command, IList<SPParameter> parms)
        {
            IDictionary<string, Object> outVals = new Dictionary<string, Object>();
            for (int i = 0; i < parms.Count; i++)
            {
                // Output, InputOutput and ReturnValue all count; e.g. parms [Input a, Output b]
                // yields one entry "b" taken from command.Parameters[1].
                if (parms[i].Direction != ParameterDirection.Input)
                {
                    // Dictionary.Add throws on a repeated name, so two non-input parameters with
                    // the same Name make the call fail after the procedure has already run.
                    outVals.Add(parms[i].Name, ((IDataParameter)command.Parameters[i]).Value);
                }
            }
            return outVals;
        }
    }
}
