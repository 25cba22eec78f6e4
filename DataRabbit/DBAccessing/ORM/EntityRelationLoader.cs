/*
 * Fills an entity's parent and child properties with rows found through the schema's foreign keys,
 * all inside the transaction given to the constructor. LoadParents walks the foreign keys of the
 * entity's own schema. LoadChildren walks the foreign keys of each child type's schema, looking
 * for ones that point back at the entity's table. Both fetch rows through GetMuch, which builds a
 * generic ORM accesser by reflection. LoadFamily runs the parent pass before the child pass, and
 * LoadOffspring repeats the child pass on every loaded child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Loads the parents and children of an entity along the schema's foreign keys. A parent goes
    /// into the entity's property whose type is named like the parent table; the children go into
    /// its IList&lt;ChildType&gt; property whose ChildType's table has a foreign key to the entity's.
    /// </summary>
    public class EntityRelationLoader : BaseTransactionAccesser, IEntityRelationLoader
    {
        /// <summary>
        /// Supplies the schema accesser and the generic ORM accessers that GetMuch builds by
        /// reflection.
        /// </summary>
        private IDataAccesser dataAccesser;

        public EntityRelationLoader(IDataAccesser accesser, IDbTransaction trans) : base(trans)
        {
            this.dataAccesser = accesser;
        }

        public void LoadChildren(object entity)
        {
            this.LoadChildren(entity, false);
        }

        public void LoadParents(object entity)
        {
            // The schema is looked up by the entity's simple class name, so that name has to be a
            // table the schema accesser knows.
            DataSchema schema = this.GetDataSchema(entity.GetType());
            foreach (PropertyInfo property in entity.GetType().GetProperties())
            {
                // Read-only properties are skipped because a loaded parent could not be stored in
                // them.
                if (!property.CanWrite)
                {
                    continue;
                }

                foreach (ForeignKey fkey in schema.ForeignKeyList)
                {
                    // Table names compare case-insensitively; the first matching key fills the
                    // property and the break stops any later match.
                    if (string.Equals(fkey.ParentTable, TypeHelper.GetClassSimpleName(property.PropertyType), StringComparison.OrdinalIgnoreCase))
                    {
                        // Selects parents whose referenced key equals the entity's foreign key
                        // value. For example, a key Name "DeptID" with ParentPKey "ID" and an
                        // entity DeptID of 7 selects parents where ID = 7.
                        IList parents = this.GetMuch(property.PropertyType, new Filter(fkey.ParentPKey, DataHelper.GetColumnValue(entity, fkey.Name)));
                        // When no row matches the property is set to null; when several match,
                        // only the first is kept.
                        property.SetValue(entity, parents.Count == 0 ? null : parents[0], null);
                        break;
                    }
                }
            }
        }

        public void LoadFamily(object entity)
        {
            this.LoadParents(entity);
            this.LoadChildren(entity);
        }

        /// <summary>
        /// The children, their children, and so on.
        /// </summary>
        public void LoadOffspring(object entity)
        {
            this.LoadChildren(entity, true);
        }

        private void LoadChildren(object entity, bool offspring)
        {
            // Child foreign keys are matched against this name, the entity's simple class name.
            string table = TypeHelper.GetClassSimpleName(entity.GetType());
            foreach (PropertyInfo property in entity.GetType().GetProperties())
            {
                // Only writable properties declared exactly as IList<T> qualify, so a List<T> or
                // array property is not loaded.
                if (!property.CanWrite || !property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(IList<>))
                {
                    continue;
                }

                Type childType = property.PropertyType.GetGenericArguments()[0];
                // Lists of simple types hold no entities and have no schema to look up.
                if (TypeHelper.IsSimpleType(childType))
                {
                    continue;
                }

                foreach (ForeignKey fkey in this.GetDataSchema(childType).ForeignKeyList)
                {
                    if (string.Equals(fkey.ParentTable, table, StringComparison.OrdinalIgnoreCase))
                    {
                        // Children are rows whose foreign key column equals the entity's value in
                        // the referenced column; the whole list replaces the property, even when
                        // it is empty.
                        IList children = this.GetMuch(childType, new Filter(fkey.Name, DataHelper.GetColumnValue(entity, fkey.ParentPKey)));
                        property.SetValue(entity, children, null);
                        // The empty array makes this loop do nothing for a single level. Otherwise
                        // each child gets its own children, recursively, at any depth.
                        foreach (object child in offspring ? children : new object[0])
                        {
                            this.LoadChildren(child, true);
                        }

                        break;
                    }
                }
            }
        }

        private DataSchema GetDataSchema(Type entityType)
        {
            return this.dataAccesser.GetDataSchemaAccesser(null).GetDataSchema(TypeHelper.GetClassSimpleName(entityType));
        }

        /// <summary>
        /// IOrmAccesser&lt;entityType&gt;.GetMuch(filter) in this loader's transaction.
        /// </summary>
        private IList GetMuch(Type entityType, Filter filter)
        {
            // GetOrmAccesser is generic, so it is closed over entityType at run time and invoked
            // with this loader's transaction, its isolation level and a null third argument.
            object accesser = typeof(IDataAccesser).GetMethod("GetOrmAccesser").MakeGenericMethod(entityType).Invoke(this.dataAccesser, new object[] { this.transaction, this.isolationLevel, null });
            // The Filter[] overload is picked explicitly so the IFilterTree overload of GetMuch is
            // not matched.
            MethodInfo getMuch = typeof(IOrmAccesser<>).MakeGenericType(entityType).GetMethod("GetMuch", new Type[] { typeof(Filter[]) });
            // The filter is wrapped in an array because through reflection the params argument has
            // to be passed as one Filter[].
            return (IList)getMuch.Invoke(accesser, new object[] { new Filter[] { filter } });
        }
    }
}
