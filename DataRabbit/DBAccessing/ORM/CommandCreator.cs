/*
 * Writes the SQL text and parameters for the ORM's delete, query, page, max, insert and update
 * commands. The factory supplies the dialect (prefix, name quoting, parameter types) and the
 * mapping container reads and fills entity values. Conditions arrive as filter trees:
 * CreateWhereClause asks the tree for its boolean expression and the parameter name of each
 * filter, then adds the matching parameters. Entity commands first get a parameter for every
 * mapped property, which the mapping fills, and then drop the parameters the statement does not
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Builds the parameterized commands of the ORM in the factory's dialect.
    /// </summary>
    public class CommandCreator : ICommandCreator
    {
        private IDataElementFactory factory;
        private IORMappingContainer container;

        public CommandCreator(IDataElementFactory factory, IORMappingContainer container)
        {
            this.factory = factory;
            this.container = container;
        }

        public IDbCommand CreateDeleteCommand(IFilterTree conditionTree, DataSchema schema, string tableName)
        {
            IDbCommand command = this.factory.NewCommand();
            // A null tree gives no where clause, so every row of the table is deleted.
            command.CommandText = string.Format("delete from {0}{1}", this.factory.FormatFiledSafely(tableName), this.CreateWhereClause(command, conditionTree));
            return command;
        }

        /// <summary>
        /// Deletes the row whose primary key equals the entity's.
        /// </summary>
        public IDbCommand CreateDeleteCommand<TEntity>(TEntity entity, DataSchema schema, string tableName)
        {
            // GetPkeyFiltersByEntity throws when the table has no primary key, so no keyless
            // delete is built from an entity.
            return this.CreateDeleteCommand(CommandCreator.CreateFilterTree(this.GetPkeyFiltersByEntity<TEntity>(entity, schema)), schema, tableName);
        }

        /// <summary>
        /// The columns are put in the select list as given (null or none selects *), so they may be
        /// expressions such as count(*).
        /// </summary>
        public IDbCommand CreateQueryCommand(IFilterTree conditionTree, DataSchema schema, string tableName, IsolationLevel isoLevel, params string[] columns)
        {
            IDbCommand command = this.factory.NewCommand();
            // The columns are not bracketed, unlike the table name: {"Id","Name"} gives "select
            // Id,Name from [Order]".
            string selectList = (columns == null || columns.Length == 0) ? "*" : string.Join(",", columns);
            // The isolation clause goes in front of the select in the same command text, and is
            // empty for factories other than SqlElementFactory.
            command.CommandText = string.Format("{0}select {1} from {2}{3}", this.GetIsolationLevelClause(isoLevel), selectList, this.factory.FormatFiledSafely(tableName), this.CreateWhereClause(command, conditionTree));
            return command;
        }

        /// <summary>
        /// One page (pageIndex from 0) of the rows that match conditionTree, ordered by orderField.
        /// </summary>
        public IDbCommand CreatePageQueryCommand(IFilterTree conditionTree, DataSchema schema, string tableName, IsolationLevel isoLevel, int pageSize, int pageIndex, string orderField, bool ascending)
        {
            IDbCommand command = this.factory.NewCommand();
            string prefix = this.factory.ParameterPrefix;
            // The inner query numbers the matching rows in order and the outer query keeps one
            // window of them. orderField is bracketed, so it must be a single column name.
            command.CommandText = string.Format("{0}select * from (select PageSource.*, ROW_NUMBER() OVER (ORDER BY {1} {2}) RowNumber from {3} PageSource{4}) PageTable where RowNumber > {5}PageStart and RowNumber <= {5}PageEnd",
                this.GetIsolationLevelClause(isoLevel), this.factory.FormatFiledSafely(orderField), ascending ? "ASC" : "DESC", this.factory.FormatFiledSafely(tableName), this.CreateWhereClause(command, conditionTree), prefix);
            // For example, pageSize 20 and pageIndex 2 give PageStart 40 and PageEnd 60, which
            // selects row numbers 41 through 60. The bare names are passed, and the factory adds
            // the prefix that the text uses.
            command.Parameters.Add(this.factory.NewParameter("PageStart", pageIndex * pageSize, ParameterDirection.Input));
            command.Parameters.Add(this.factory.NewParameter("PageEnd", (pageIndex + 1) * pageSize, ParameterDirection.Input));
            return command;
        }

        public IDbCommand CreateQueryMaxCommand(IFilterTree tree, DataSchema schema, string tableName, string maxField)
        {
            IDbCommand command = this.factory.NewCommand();
            // Both the column and the table are bracketed, so maxField must be a plain column
            // name, not an expression.
            command.CommandText = string.Format("select max({0}) from {1}{2}", this.factory.FormatFiledSafely(maxField), this.factory.FormatFiledSafely(tableName), this.CreateWhereClause(command, tree));
            return command;
        }

        /// <summary>
        /// Every mapped property gets a parameter named prefix + property name (the names the
        /// mapping's FillParameterValue fills); the auto-increased and timestamp columns are left
        /// out of the statement.
        /// </summary>
        public IDbCommand CreateInsertCommand<TEntity>(string table, DataSchema schema, TEntity entity)
        {
            // The text is built with an empty suffix, so its parameter names match the ones
            // CreateEntityCommand created.
            IDbCommand command = this.CreateEntityCommand<TEntity>(schema, entity);
            command.CommandText = this.GetInsertText(typeof(TEntity), table, schema, "");
            // Removes the parameters of auto-increased and timestamp columns, which the insert
            // text leaves out.
            CommandCreator.RemoveUnusedParameters(command);
            return command;
        }

        /// <summary>
        /// One insert statement per entity, the parameters of the i-th named prefix + property
        /// name + i; the caller adds them.
        /// </summary>
        public string CreateBatchInsertCommandText<TEntity>(string table, DataSchema schema, IList<TEntity> entityList)
        {
            // For example, two entities give "insert into [T](...) values(@Name0,...);insert into
            // [T](...) values(@Name1,...)". An empty list gives an empty string.
            string[] inserts = new string[entityList.Count];
            for (int i = 0; i < entityList.Count; i++)
            {
                inserts[i] = this.GetInsertText(typeof(TEntity), table, schema, i.ToString());
            }

            return string.Join(";", inserts);
        }

        public IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, TEntity entity)
        {
            return this.CreateUpdateCommand<TEntity>(table, schema, null, entity);
        }

        /// <summary>
        /// Sets the columns of dirtyColumnList (all non-key columns when it is null) where the
        /// primary key equals the entity's.
        /// </summary>
        public IDbCommand CreateUpdateCommand<TEntity>(string table, DataSchema schema, IList<string> dirtyColumnList, TEntity entity)
        {
            IDbCommand command = this.CreateEntityCommand<TEntity>(schema, entity);
            IList<string> sets = new List<string>();
            IList<string> keys = new List<string>();
            foreach (PropertyInfo property in typeof(TEntity).GetProperties())
            {
                ColumnSchema column = schema.GetColumnSchema(property.Name);
                if (column == null)
                {
                    continue;
                }

                // Each item pairs the bracketed column with the property's parameter, for example
                // "[Name]=@Name".
                string item = string.Format("{0}={1}{2}", this.factory.FormatFiledSafely(column.ColumnName), this.factory.ParameterPrefix, property.Name);
                // Key columns go only into the where clause and are never assigned. Auto-increased
                // and timestamp columns are never assigned either. dirtyColumnList holds property
                // names, not column names.
                if (column.IsPrimaryKey)
                {
                    keys.Add(item);
                }
                else if (!column.AutoIncreased && !column.IsTimestamp && (dirtyColumnList == null || dirtyColumnList.Contains(property.Name)))
                {
                    sets.Add(item);
                }
            }

            command.CommandText = string.Format("update {0} set {1} where {2}", this.factory.FormatFiledSafely(table), string.Join(",", sets), string.Join(" and ", keys));
            // Drops the parameters of columns that were left out as not dirty, auto-increased or
            // timestamp.
            CommandCreator.RemoveUnusedParameters(command);
            return command;
        }

        public IDbCommand CreateUpdateCommand(string table, DataSchema schema, IList<ColumnItem> columnItems, IFilterTree conditionTree)
        {
            IDbCommand command = this.factory.NewCommand();
            string[] sets = new string[columnItems.Count];
            for (int i = 0; i < columnItems.Count; i++)
            {
                // The filters' parameters are column name + index from 0, so these take "Set".
                string paraName = "Set" + columnItems[i].ColumnName + i;
                // For example, items Name and Age give "[Name]=@SetName0,[Age]=@SetAge1".
                sets[i] = string.Format("{0}={1}{2}", this.factory.FormatFiledSafely(columnItems[i].ColumnName), this.factory.ParameterPrefix, paraName);
                // The parameter type is inferred from the value, and a null value gives DBNull.
                command.Parameters.Add(this.factory.NewParameter(paraName, columnItems[i].ColumnValue, ParameterDirection.Input));
            }

            // A null tree updates every row of the table.
            command.CommandText = string.Format("update {0} set {1}{2}", this.factory.FormatFiledSafely(table), string.Join(",", sets), this.CreateWhereClause(command, conditionTree));
            return command;
        }

        public IList<Filter> GetPkeyFiltersByEntity<TEntity>(TEntity entity, DataSchema schema)
        {
            if (schema.PKeyList.Count == 0)
            {
                // Without a key the entity's row cannot be told apart from the others.
                throw new Exception("The table of " + typeof(TEntity).Name + " has no primary key.");
            }

            IORMapping<TEntity> mapping = this.container.GetORMapping<TEntity>(schema);
            IList<Filter> filters = new List<Filter>();
            foreach (string pkey in schema.PKeyList)
            {
                // Each key column's filter takes the value the mapping reads from the entity by
                // that key name, and the filters are later joined with "and".
                filters.Add(new Filter(pkey, mapping.GetPropertyValue(entity, pkey)));
            }

            return filters;
        }

        public string CreatSelectAutoIncreasedColumnClause(string autoIncreasedColumn)
        {
            return this.factory.CreatSelectAutoIncreasedColumnClause(autoIncreasedColumn);
        }

        /// <summary>
        /// The filters joined by "and" (null when there are none).
        /// </summary>
        internal static IFilterTree CreateFilterTree(IList<Filter> filters)
        {
            // A null result makes CreateWhereClause add no where clause.
            if (filters == null || filters.Count == 0)
            {
                return null;
            }

            // Keys end with "#", so that "&1#" is no part of "&10#".
            IDictionary<string, Filter> mapping = new Dictionary<string, Filter>();
            string[] keys = new string[filters.Count];
            for (int i = 0; i < filters.Count; i++)
            {
                // For example, three filters give the expression "&0# && &1# && &2#", with each
                // key mapped to its filter.
                keys[i] = "&" + i + "#";
                mapping.Add(keys[i], filters[i]);
            }

            return new AgileFilterTree(string.Join(" && ", keys), mapping);
        }

        /// <summary>
        /// " where ..." with a parameter for each filter (one for each item of an In filter's
        /// list), or "" without conditions.
        /// </summary>
        private string CreateWhereClause(IDbCommand command, IFilterTree conditionTree)
        {
            if (conditionTree == null)
            {
                return "";
            }

            IDictionary<Filter, string> dicFilterParaName = new Dictionary<Filter, string>();
            // The tree fills both values by ref: dicFilterParaName gets the parameter name it
            // wrote for each filter, and maxParaIndex gets its running index.
            int maxParaIndex = 0;
            string expression = conditionTree.GetBooleanExpression(this.factory, ref dicFilterParaName, ref maxParaIndex);
            // When the tree yields no expression, no where clause and no parameters are added.
            if (string.IsNullOrEmpty(expression))
            {
                return "";
            }

            foreach (Filter filter in dicFilterParaName.Keys)
            {
                if (filter.ComparisonOperator != ComparisonOperators.In)
                {
                    // Each filter gets one parameter under the name the expression uses, so the
                    // names here and in the text always match.
                    command.Parameters.Add(this.factory.NewParameter(dicFilterParaName[filter], filter.ColumnValue, ParameterDirection.Input));
                    continue;
                }

                // An In filter's value is enumerated, and its items become name_0, name_1 and so
                // on, in the same order as the expression uses them. For example, the list {3,5}
                // under name p gives p_0=3 and p_1=5.
                int index = 0;
                foreach (object item in (IEnumerable)filter.ColumnValue)
                {
                    command.Parameters.Add(this.factory.NewParameter(dicFilterParaName[filter] + "_" + index++, item, ParameterDirection.Input));
                }
            }

            return " where " + expression;
        }

        /// <summary>
        /// A command with a parameter for each property that the schema holds, filled from the entity.
        /// </summary>
        private IDbCommand CreateEntityCommand<TEntity>(DataSchema schema, TEntity entity)
        {
            IDbCommand command = this.factory.NewCommand();
            foreach (PropertyInfo property in typeof(TEntity).GetProperties())
            {
                ColumnSchema column = schema.GetColumnSchema(property.Name);
                if (column != null)
                {
                    // Each parameter is created with a null value and the column's type, and the
                    // mapping then sets the values by the same property names.
                    command.Parameters.Add(this.factory.NewParameter(property.Name, null, ParameterDirection.Input, column.ColumnType, null));
                }
            }

            // Fills every parameter from the entity before the caller writes the text and removes
            // the unused ones.
            this.container.GetORMapping<TEntity>(schema).FillParameterValue(command, entity);
            return command;
        }

        /// <summary>
        /// Drops the parameters that the statement leaves out (Oracle refuses a parameter it does
        /// not use).
        /// </summary>
        private static void RemoveUnusedParameters(IDbCommand command)
        {
            // The loop runs backwards so that RemoveAt does not shift the parameters still to be
            // checked.
            for (int i = command.Parameters.Count - 1; i >= 0; i--)
            {
                string name = ((IDataParameter)command.Parameters[i]).ParameterName;
                // The \b keeps "@Name" from counting as used when the text contains only
                // "@NameCode", because a word character follows.
                if (!Regex.IsMatch(command.CommandText, Regex.Escape(name) + @"\b"))
                {
                    command.Parameters.RemoveAt(i);
                }
            }
        }

        private string GetInsertText(Type entityType, string table, DataSchema schema, string paraSuffix)
        {
            IList<string> columns = new List<string>();
            IList<string> paras = new List<string>();
            foreach (PropertyInfo property in entityType.GetProperties())
            {
                ColumnSchema column = schema.GetColumnSchema(property.Name);
                // Properties without a column, auto-increased columns and timestamp columns are
                // left out of both the column list and the values list.
                if (column == null || column.AutoIncreased || column.IsTimestamp)
                {
                    continue;
                }

                columns.Add(this.factory.FormatFiledSafely(column.ColumnName));
                // A single insert gives "@Name", and the fourth entity of a batch gives "@Name3".
                paras.Add(this.factory.ParameterPrefix + property.Name + paraSuffix);
            }

            return string.Format("insert into {0}({1}) values({2})", this.factory.FormatFiledSafely(table), string.Join(",", columns), string.Join(",", paras));
        }

        /// <summary>
        /// SqlServer sets the isolation level of each query; other databases cannot.
        /// </summary>
        private string GetIsolationLevelClause(IsolationLevel isoLevel)
        {
            // The check uses "is", so SqlElementFactory and any class derived from it get the
            // prefix; every other factory gets an empty string.
            if (!(this.factory is SqlElementFactory))
            {
                return "";
            }

            // Levels not listed, such as Chaos or Unspecified, add nothing, so the select runs
            // without a SET statement.
            switch (isoLevel)
            {
                case IsolationLevel.ReadUncommitted: return "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;";
                case IsolationLevel.ReadCommitted: return "SET TRANSACTION ISOLATION LEVEL READ COMMITTED;";
                case IsolationLevel.RepeatableRead: return "SET TRANSACTION ISOLATION LEVEL REPEATABLE READ;";
                case IsolationLevel.Serializable: return "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;";
                case IsolationLevel.Snapshot: return "SET TRANSACTION ISOLATION LEVEL SNAPSHOT;";
            }

            return "";
        }
    }
}
