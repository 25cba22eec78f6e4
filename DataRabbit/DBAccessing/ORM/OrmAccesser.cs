/*
 * Maps one entity type to one table and turns each insert, update, delete and query into a command
 * from the command creator, run by an executer bound to the accesser's transaction. The
 * constructor fixes the table name, reads its schema and gets the row-to-entity mapping for it,
 * and every later call reuses these three. Queries return DataSets, which ToEntityList turns into
 * entities through the mapping. Filter arrays are first combined into a filter tree. Related types
 * are reached through a sibling accesser that shares the same transaction, isolation level,
 * creator and mapping container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Schema;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// The ORM accesser of one entity type: its table is the entity's simple class name unless a
    /// source table name is given. An ISmartEntity is checked before each write, updated in its
    /// dirty columns only, and cleaned after an insert or update.
    /// </summary>
    public class OrmAccesser<TEntity> : BaseTransactionAccesser, IOrmAccesser<TEntity>, IEntityQuerist<TEntity>, IEntityModifier<TEntity>
    {
        private IDataSchemaAccesser schemaAccesser;
        private IDataElementFactory factory;
        private ICommandCreator commandCreator;
        private IORMappingContainer container;
        /// <summary>
        /// Created in the constructor over the same transaction, so every command this accesser
        /// runs belongs to it.
        /// </summary>
        private ICommandExcuter commandExcuter;
        /// <summary>
        /// Used in every generated command and compared against other schemas' foreign keys in
        /// GetChildFilter.
        /// </summary>
        private string tableName;
        private DataSchema dataSchema;
        /// <summary>
        /// Turns rows into entities, writes identities back, and reads property and blob values.
        /// </summary>
        private IORMapping<TEntity> ormapping;

        public OrmAccesser(IDataSchemaAccesser schemaAccesser, IDataElementFactory factory, IDbTransaction trans, IsolationLevel isoLevel, ICommandCreator creator, IORMappingContainer container, string sourceTableName) : base(trans, isoLevel)
        {
            this.schemaAccesser = schemaAccesser;
            this.factory = factory;
            this.commandCreator = creator;
            this.container = container;
            this.commandExcuter = new CommandExcuter(factory, trans);
            // A null source table name falls back to the class name; for example,
            // OrmAccesser<Order> with null uses table "Order".
            this.tableName = sourceTableName ?? TypeHelper.GetClassSimpleName(typeof(TEntity));
            // The schema has to be read before the mapping, because the mapping is requested for
            // this schema.
            this.dataSchema = schemaAccesser.GetDataSchema(this.tableName);
            this.ormapping = container.GetORMapping<TEntity>(this.dataSchema);
        }

        public string TableName
        {
            get { return this.tableName; }
        }

        public void Insert(TEntity entity)
        {
            // If a smart entity rejects the insert, Check throws before any command is built.
            this.Check(entity, DataAccessType.Insert);
            IDbCommand command = this.commandCreator.CreateInsertCommand<TEntity>(this.tableName, this.dataSchema, entity);
            string autoIncreasedColumn = this.dataSchema.AutoIncreasedColumn;
            // Without an auto-increased column, the insert runs as a plain command and nothing is
            // read back.
            if (autoIncreasedColumn == null)
            {
                this.commandExcuter.ExcuteCommand(command);
            }
            else
            {
                // The identity is read in the same batch, so it comes from this insert's scope.
                command.CommandText += ";" + this.commandCreator.CreatSelectAutoIncreasedColumnClause(autoIncreasedColumn);
                // The scalar result, converted to long, is written into the entity's identity
                // through the mapping.
                this.ormapping.SetIdentity(entity, Convert.ToInt64(this.commandExcuter.ExecuteScalar(command)));
            }

            // Reached only when the command did not throw, so a failed insert leaves the entity's
            // dirty state as it was.
            this.Clean(entity);
        }

        /// <summary>
        /// All entities go in one command; the parameters of the i-th entity's insert are renamed
        /// with the suffix i.
        /// </summary>
        public void BatchInsert(IList<TEntity> entityList)
        {
            IDbCommand command = this.factory.NewCommand();
            // Parameters are gathered below from single-entity insert commands and renamed by
            // appending the entity's index, so the batch text has to refer to them under those
            // suffixed names.
            command.CommandText = this.commandCreator.CreateBatchInsertCommandText<TEntity>(this.tableName, this.dataSchema, entityList);
            for (int i = 0; i < entityList.Count; i++)
            {
                this.Check(entityList[i], DataAccessType.Insert);
                IDbCommand insertCommand = this.commandCreator.CreateInsertCommand<TEntity>(this.tableName, this.dataSchema, entityList[i]);
                // The parameters are copied out and the source collection is cleared, so each
                // parameter belongs to only one command when it moves. Providers such as SqlClient
                // refuse a parameter that is still in another collection.
                IList<IDataParameter> paras = new List<IDataParameter>();
                foreach (IDataParameter para in insertCommand.Parameters)
                {
                    paras.Add(para);
                }

                insertCommand.Parameters.Clear();
                foreach (IDataParameter para in paras)
                {
                    // For example, entity 2's "@Name" becomes "@Name2", keeping the names distinct
                    // across the batch.
                    para.ParameterName += i;
                    command.Parameters.Add(para);
                }
            }

            // All rows go in one round trip, and entities are cleaned only after it returns.
            this.commandExcuter.ExcuteCommand(command);
            foreach (TEntity entity in entityList)
            {
                this.Clean(entity);
            }
        }

        public void Update(TEntity entity)
        {
            this.Check(entity, DataAccessType.Update);
            // A plain entity is updated in every column by the creator's full update command.
            ISmartEntity smartEntity = entity as ISmartEntity;
            if (smartEntity == null)
            {
                this.commandExcuter.ExcuteCommand(this.commandCreator.CreateUpdateCommand<TEntity>(this.tableName, this.dataSchema, entity));
                return;
            }

            // A smart entity with no dirty columns sends no command but is still cleaned.
            if (smartEntity.DirtyColumnList.Count > 0)
            {
                this.commandExcuter.ExcuteCommand(this.commandCreator.CreateUpdateCommand<TEntity>(this.tableName, this.dataSchema, smartEntity.DirtyColumnList, entity));
            }

            smartEntity.Clean();
        }

        public void Update(IList<ColumnItem> columnItems, params Filter[] conditions)
        {
            this.Update(columnItems, CommandCreator.CreateFilterTree(conditions));
        }

        public void Update(ColumnItem columnItem, params Filter[] conditions)
        {
            // A single column change is wrapped in a one-element list and takes the list overload.
            this.Update(new List<ColumnItem>(new ColumnItem[] { columnItem }), conditions);
        }

        public void Update(IList<ColumnItem> columnItems, IFilterTree conditionTree)
        {
            // Updates every row the tree matches; the values set come from columnItems, not from
            // any entity.
            this.commandExcuter.ExcuteCommand(this.commandCreator.CreateUpdateCommand(this.tableName, this.dataSchema, columnItems, conditionTree));
        }

        public void Delete(params Filter[] conditions)
        {
            this.Delete(CommandCreator.CreateFilterTree(conditions));
        }

        public void Delete(IFilterTree conditionTree)
        {
            this.commandExcuter.ExcuteCommand(this.commandCreator.CreateDeleteCommand(conditionTree, this.dataSchema, this.tableName));
        }

        public void Delete(TEntity entity)
        {
            this.Check(entity, DataAccessType.Delete);
            // Unlike Insert and Update, a delete does not clean the entity afterwards.
            this.commandExcuter.ExcuteCommand(this.commandCreator.CreateDeleteCommand<TEntity>(entity, this.dataSchema, this.tableName));
        }

        /// <summary>
        /// The first matching entity, or default(TEntity) when none matches.
        /// </summary>
        public TEntity GetOne(params Filter[] conditions)
        {
            return this.GetOne(CommandCreator.CreateFilterTree(conditions));
        }

        public TEntity GetOne(IFilterTree conditionTree)
        {
            IList<TEntity> list = this.GetMuch(conditionTree);
            return list.Count == 0 ? default(TEntity) : list[0];
        }

        public IList<TEntity> GetMuch(params Filter[] conditions)
        {
            return this.GetMuch(CommandCreator.CreateFilterTree(conditions));
        }

        public IList<TEntity> GetMuch(IFilterTree conditionTree)
        {
            // Passing true has the mapping fill blob columns as well.
            return this.ToEntityList(this.GetDataSet(conditionTree), true);
        }

        public IList<TEntity> GetMuchWithoutBlob(IFilterTree conditionTree)
        {
            // Blob columns are left out of the select list, and ToEntityList is told not to read
            // them, so rows load without blob data until LoadBlob fills them.
            IList<string> blobColumns = this.dataSchema.BlobColumnList;
            List<string> columns = new List<string>();
            foreach (ColumnSchema column in this.dataSchema.ColumnSchemaList)
            {
                if (!blobColumns.Contains(column.ColumnName))
                {
                    columns.Add(this.factory.FormatFiledSafely(column.ColumnName));
                }
            }

            return this.ToEntityList(this.GetDataSet(conditionTree, columns.ToArray()), false);
        }

        /// <summary>
        /// Reads the blob columns of the entity's row (found by its primary key) into it.
        /// </summary>
        public void LoadBlob(TEntity entity)
        {
            List<string> columns = new List<string>();
            foreach (string column in this.dataSchema.BlobColumnList)
            {
                columns.Add(this.factory.FormatFiledSafely(column));
            }

            // The query is restricted to the entity's primary key, and only the first row is used.
            // When no row is found, the entity is left unchanged.
            DataSet ds = this.GetDataSet(this.GetPkeyFilterTree(entity), columns.ToArray());
            if (ds.Tables[0].Rows.Count > 0)
            {
                this.ormapping.LoadBlob(entity, ds.Tables[0].Rows[0]);
            }
        }

        public IList<TEntity> GetAll()
        {
            // The cast selects the IFilterTree overload, because a bare null would match both it
            // and the Filter[] overload ambiguously.
            return this.GetMuch((IFilterTree)null);
        }

        public DataSet GetDataSet(IFilterTree conditionTree, params string[] columns)
        {
            // Any columns given become the select list; this is how the count(*), max(...) and
            // distinct queries below reuse this method.
            return this.commandExcuter.ExcuteQuery(this.commandCreator.CreateQueryCommand(conditionTree, this.dataSchema, this.tableName, this.isolationLevel, columns));
        }

        public DataSet GetDataSet(params Filter[] conditions)
        {
            return this.GetDataSet(CommandCreator.CreateFilterTree(conditions));
        }

        public object GetMaxField(string fieldName)
        {
            return this.GetMaxField(fieldName, (IFilterTree)null);
        }

        public object GetMaxField(string fieldName, params Filter[] conditions)
        {
            return this.GetMaxField(fieldName, CommandCreator.CreateFilterTree(conditions));
        }

        public object GetMaxField(string fieldName, IFilterTree conditionTree)
        {
            return this.commandExcuter.ExecuteScalar(this.commandCreator.CreateQueryMaxCommand(conditionTree, this.dataSchema, this.tableName, fieldName));
        }

        public bool IsEntityExistInDB(TEntity entity)
        {
            // The result's single cell is the number of rows that match the entity's primary key.
            return Convert.ToInt32(this.GetDataSet(this.GetPkeyFilterTree(entity), "count(*)").Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>
        /// Max over no rows gives default(T).
        /// </summary>
        public T GetAggregateValue<T>(AggregateQueryType aggregateType, string column, params Filter[] conditions)
        {
            // Count ignores column, which is why GetPage passes null. Every other aggregate type
            // is treated as max of the column.
            string selectItem = aggregateType == AggregateQueryType.Count ? "count(*)" : string.Format("max({0})", this.factory.FormatFiledSafely(column));
            object val = this.GetDataSet(CommandCreator.CreateFilterTree(conditions), selectItem).Tables[0].Rows[0][0];
            // Convert.ChangeType cannot convert DBNull to a value type, so DBNull is mapped to
            // default(T) before conversion.
            if (val is DBNull)
            {
                return default(T);
            }

            // Converts whatever type the provider returns; for example, a long count becomes the
            // int that GetPage asks for.
            return (T)Convert.ChangeType(val, typeof(T));
        }

        public IList<T> GetDistinctList<T>(string column, params Filter[] conditions)
        {
            // The distinct column is the only select item, so each row's first cell holds one
            // value.
            DataSet ds = this.GetDataSet(CommandCreator.CreateFilterTree(conditions), "distinct " + this.factory.FormatFiledSafely(column));
            IList<T> list = new List<T>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                list.Add((T)Convert.ChangeType(row[0], typeof(T)));
            }

            return list;
        }

        public TEntity[] GetPage(int pageSize, int pageIndex, string orderField, bool ascending, out int totalCount, params Filter[] conditions)
        {
            // The count uses the same conditions as the page query, so totalCount covers all
            // matching rows, not just this page.
            totalCount = this.GetAggregateValue<int>(AggregateQueryType.Count, null, conditions);
            IDbCommand command = this.commandCreator.CreatePageQueryCommand(CommandCreator.CreateFilterTree(conditions), this.dataSchema, this.tableName, this.isolationLevel, pageSize, pageIndex, orderField, ascending);
            // The list is copied into a new List so that it can be returned as an array.
            return new List<TEntity>(this.ToEntityList(this.commandExcuter.ExcuteQuery(command), true)).ToArray();
        }

        /// <summary>
        /// The parent along the first foreign key that references ParentType's table.
        /// </summary>
        public ParentType GetParent<ParentType>(TEntity entity)
        {
            string parentTable = TypeHelper.GetClassSimpleName(typeof(ParentType));
            foreach (ForeignKey fkey in this.dataSchema.ForeignKeyList)
            {
                // Table names compare case-insensitively, and the first key that references the
                // parent's table wins.
                if (string.Equals(fkey.ParentTable, parentTable, StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetForeigner<ParentType>(entity, fkey.Name);
                }
            }

            // Returned when no foreign key references ParentType's table.
            return default(ParentType);
        }

        public ForeignerType GetForeigner<ForeignerType>(TEntity entity, string fkeyName)
        {
            foreach (ForeignKey fkey in this.dataSchema.ForeignKeyList)
            {
                if (string.Equals(fkey.Name, fkeyName, StringComparison.OrdinalIgnoreCase))
                {
                    // Fetches the row whose referenced key equals the entity's value in the
                    // foreign key column, through a new accesser sharing this transaction; if
                    // nothing matches, GetOne returns default.
                    return this.NewAccesser<ForeignerType>().GetOne(new Filter(fkey.ParentPKey, this.ormapping.GetPropertyValue(entity, fkey.Name)));
                }
            }

            return default(ForeignerType);
        }

        public IList<ChildType> GetChildList<ChildType>(TEntity entity)
        {
            // The child accesser uses ChildType's class name as its table and shares this
            // accesser's transaction.
            OrmAccesser<ChildType> childAccesser = this.NewAccesser<ChildType>();
            return childAccesser.GetMuch(this.GetChildFilter(childAccesser, entity));
        }

        public DataSet GetChildDataSet<ChildType>(TEntity entity)
        {
            OrmAccesser<ChildType> childAccesser = this.NewAccesser<ChildType>();
            return childAccesser.GetDataSet(this.GetChildFilter(childAccesser, entity));
        }

        /// <summary>
        /// The child's foreign key column equal to the entity's key that it references.
        /// </summary>
        private Filter GetChildFilter<ChildType>(OrmAccesser<ChildType> childAccesser, TEntity entity)
        {
            foreach (ForeignKey fkey in childAccesser.dataSchema.ForeignKeyList)
            {
                if (string.Equals(fkey.ParentTable, this.tableName, StringComparison.OrdinalIgnoreCase))
                {
                    // For example, a child key Name "OrderID" referencing "ID", with an entity ID
                    // of 42, gives the filter OrderID = 42.
                    return new Filter(fkey.Name, this.ormapping.GetPropertyValue(entity, fkey.ParentPKey));
                }
            }

            // A child type with no key back to this table raises an error instead of returning an
            // empty list.
            throw new Exception(string.Format("Table [{0}] has no foreign key to table [{1}] !", childAccesser.tableName, this.tableName));
        }

        private OrmAccesser<OtherType> NewAccesser<OtherType>()
        {
            // A null source table name makes the new accesser use OtherType's simple class name as
            // its table.
            return new OrmAccesser<OtherType>(this.schemaAccesser, this.factory, this.transaction, this.isolationLevel, this.commandCreator, this.container, null);
        }

        private IFilterTree GetPkeyFilterTree(TEntity entity)
        {
            return CommandCreator.CreateFilterTree(this.commandCreator.GetPkeyFiltersByEntity<TEntity>(entity, this.dataSchema));
        }

        private IList<TEntity> ToEntityList(DataSet ds, bool withBlob)
        {
            IList<TEntity> list = new List<TEntity>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Each row becomes a new entity through the mapping, with blobs read only when
                // withBlob is true.
                list.Add(this.ormapping.GetEntityFrom(row, withBlob));
            }

            return list;
        }

        private void Check(TEntity entity, DataAccessType dataAccessType)
        {
            ISmartEntity smartEntity = entity as ISmartEntity;
            // Only ISmartEntity instances are checked; any other entity always passes.
            if (smartEntity != null && !smartEntity.Check(dataAccessType))
            {
                throw new Exception(string.Format("The entity failed its check before {0} !", dataAccessType));
            }
        }

        private void Clean(TEntity entity)
        {
            ISmartEntity smartEntity = entity as ISmartEntity;
            if (smartEntity != null)
            {
                // Clears the smart entity's dirty tracking, so a later Update sends only columns
                // changed after this point.
                smartEntity.Clean();
            }
        }
    }
}
