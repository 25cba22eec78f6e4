/*
 * Runs SQL either on a new connection for each call or on the connection of a transaction given at
 * construction. The three Excute/Execute methods log the text, attach a connection, run the
 * command, and on failure log the exception with the text and parameters before rethrowing. The Do
 * methods wrap a string in a factory command and pass it to them.
 */
using System;
using System.Data;

namespace DataRabbit.DBAccessing.Core
{
	public class CommandExcuter : ICommandExcuter
	{
		/// <summary>
		/// A null trans means every call uses its own connection; the field is set only here, so
		/// the mode never changes afterwards.
		/// </summary>
		public CommandExcuter(IDataElementFactory factory, IDbTransaction trans)
		{
			transaction = trans;
			dataElementFactory = factory;
			logger = factory.DBOperationLogger;
		}

		public bool InTransaction
		{
			get
			{
				return transaction != null;
			}
		}

		public void ExcuteCommand(IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				// Without a transaction the command gets a fresh connection, and the finally block
				// closes it even when execution throws.
				if (transaction == null)
				{
					command.Connection = dataElementFactory.NewConnection();
					try
					{
						command.Connection.Open();
						command.ExecuteNonQuery();
					}
					finally
					{
						if (command.Connection.State == ConnectionState.Open)
						{
							command.Connection.Close();
						}
					}
				}
				else
				{
					// Inside a transaction the connection comes from it and stays open for later
					// commands in that transaction.
					command.Connection = transaction.Connection;
					command.Transaction = transaction;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGMAdQB0AGUAQwBvAG0AbQBhAG4AZAA="), command.CommandText, command.Parameters);
				// throw; rethrows the original exception, keeping its stack trace, after it has
				// been logged.
				throw;
			}
		}

		public DataSet ExcuteQuery(IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				// Unlike the other two methods, this one never opens the connection itself and
				// leaves that to Fill.
				command.Connection = transaction == null ? dataElementFactory.NewConnection() : transaction.Connection;
				command.Transaction = transaction;
				DataSet dataSet = new DataSet();
				IDbDataAdapter adapter = dataElementFactory.NewDataAdapter();
				adapter.SelectCommand = command;
				adapter.Fill(dataSet);
				return dataSet;
			}
			catch (Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGMAdQB0AGUAUQB1AGUAcgB5AA=="), command.CommandText, command.Parameters);
				throw;
			}
		}

		public object ExecuteScalar(IDbCommand command)
		{
			try
			{
				logger.LogAllAction(command.CommandText);
				if (transaction == null)
				{
					command.Connection = dataElementFactory.NewConnection();
					try
					{
						command.Connection.Open();
						// The finally block still runs after this return, so the connection closes
						// once the value has been read.
						return command.ExecuteScalar();
					}
					finally
					{
						if (command.Connection.State == ConnectionState.Open)
						{
							command.Connection.Close();
						}
					}
				}
				command.Connection = transaction.Connection;
				command.Transaction = transaction;
				return command.ExecuteScalar();
			}
			catch (Exception ex)
			{
				logger.LogException(ex, global::StringCodec.DecodeBase64Unicode("RQB4AGUAYwB1AHQAZQBTAGMAYQBsAGEAcgA="), command.CommandText, command.Parameters);
				throw;
			}
		}

		public object DoScalar(string query)
		{
			// Going through ExecuteScalar gives string queries the same logging and transaction
			// handling as commands the caller builds.
			IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = query;
			return this.ExecuteScalar(command);
		}

		public void DoCommand(string commandStr)
		{
			IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = commandStr;
			this.ExcuteCommand(command);
		}

		public DataSet DoQuery(string queryStr)
		{
			IDbCommand command = dataElementFactory.NewCommand();
			command.CommandText = queryStr;
			return this.ExcuteQuery(command);
		}

		public DataTable GetEmptyTable(string tableName)
		{
			string query = string.Format(global::StringCodec.DecodeBase64Unicode("UwBlAGwAZQBjAHQAIAAqACAAZgByAG8AbQAgAHsAMAB9ACAAdwBoAGUAcgBlACAAMQA9ADAA"), tableName);
			return this.DoQuery(query).Tables[0];
		}

		private IDataElementFactory dataElementFactory;
		private IDBOperationLogger logger;
		private IDbTransaction transaction = null;
	}
}
