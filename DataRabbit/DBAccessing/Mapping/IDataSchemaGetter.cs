using System;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.DBAccessing.Mapping
{
    /// <summary>
    /// Gives the DataSchema that an entity type's mapping is built from.
    /// </summary>
    public interface IDataSchemaGetter
    {
        DataSchema GetDataSchema<TEntity>();
        DataSchema GetDataSchema<TEntity>(String pkeyName, Boolean pkeyAutoIncrease);
    }
}
