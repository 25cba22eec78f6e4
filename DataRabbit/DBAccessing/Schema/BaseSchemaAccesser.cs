/*
 * Answers schema questions for a database in three steps: first an optional DataBaseSchema
 * supplied from outside, then a per-accesser cache of table schemas, and only then the subclass's
 * catalog read in DoGetDataSchema. Entity types map to table names through
 * TypeHelper.GetClassSimpleName. Operations that change the catalog, DropTable here and
 * CreateTable in subclasses, clear the whole cache so later reads see the new shape. View schemas
 * are never cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// What every database's schema accesser shares: the schema cache, the schemas handed in at
    /// creation (a DataBaseSchema file), and entity types looked up by their simple class name.
    /// Subclasses read the database's own catalog.
    /// </summary>
    public abstract class BaseSchemaAccesser : BaseTransactionAccesser, IDataSchemaAccesser, IDataSchemaGetter
    {
        protected IDataElementFactory dataElementFactory;
        protected ICommandExcuter commandExcuter;
        /// <summary>
        /// Keys ignore case, so "Users" and "users" share one entry. Every access locks on the
        /// dictionary itself.
        /// </summary>
        private IDictionary<string, DataSchema> schemaCache = new Dictionary<string, DataSchema>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set-only from outside; while it is null, the cache and catalog are the only sources.
        /// </summary>
        private DataBaseSchema dataBaseSchema;

        public BaseSchemaAccesser(IDataElementFactory factory, IDbTransaction trans)
            : base(trans)
        {
            this.dataElementFactory = factory;
            this.commandExcuter = new CommandExcuter(factory, trans);
        }

        /// <summary>
        /// Schemas read from a file; while set, they answer instead of the catalog.
        /// </summary>
        public DataBaseSchema DataBaseSchema
        {
            set { this.dataBaseSchema = value; }
        }

        public void ClearCache()
        {
            lock (this.schemaCache)
            {
                this.schemaCache.Clear();
            }
        }

        public DataSchema GetDataSchema(string table)
        {
            // A supplied schema is checked before the cache and wins over it. Its lookup is
            // neither cached nor taken under the lock.
            if (this.dataBaseSchema != null && this.dataBaseSchema.Tables.ContainsKey(table))
            {
                return this.dataBaseSchema.Tables[table];
            }
            lock (this.schemaCache)
            {
                // DoGetDataSchema runs inside the lock, so concurrent callers wait for one catalog
                // read at a time, whatever table they ask for.
                if (!this.schemaCache.ContainsKey(table))
                {
                    this.schemaCache.Add(table, this.DoGetDataSchema(table));
                }
                return this.schemaCache[table];
            }
        }

        public DataSchema GetDataSchemaOfView(string view)
        {
            if (this.dataBaseSchema != null && this.dataBaseSchema.Views.ContainsKey(view))
            {
                return this.dataBaseSchema.Views[view];
            }
            // Views skip the cache and read the catalog on every call.
            return this.DoGetDataSchema(view);
        }

        /// <summary>
        /// Reads one table's or view's schema from the catalog.
        /// </summary>
        public abstract DataSchema DoGetDataSchema(string table);

        public abstract void CreateTable(string table, DataSchema schema, bool createFKeys);

        public virtual void DropTable(string table)
        {
            this.commandExcuter.DoCommand("drop table " + table);
            // Clears every cached schema, not only the dropped table's.
            this.ClearCache();
        }

        public bool IsTableExist(string table)
        {
            // Reads the full table list on each call and compares names ignoring case.
            foreach (string name in this.GetTableNames())
            {
                if (string.Equals(name, table, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public abstract IList<string> GetTableNames();

        public abstract IList<string> GetViews();

        public abstract IList<string> GetTriggers(string table);

        public DataBaseSchema GetCompleteDataBaseSchema()
        {
            DataBaseSchema result = new DataBaseSchema();
            foreach (string table in this.GetTableNames())
            {
                // Goes through GetDataSchema, so the supplied schema or the cache may answer, and
                // every table's schema ends up cached.
                result.Tables[table] = this.GetDataSchema(table);
            }
            foreach (string view in this.GetViews())
            {
                result.Views[view] = this.GetDataSchemaOfView(view);
            }
            return result;
        }

        public DataSchema GetDataSchema<TEntity>()
        {
            return this.GetDataSchema(TypeHelper.GetClassSimpleName(typeof(TEntity)));
        }

        public DataSchema GetDataSchema<TEntity>(string pkeyName, bool pkeyAutoIncrease)
        {
            return this.GetDataSchema<TEntity>();
        }
    }
}
