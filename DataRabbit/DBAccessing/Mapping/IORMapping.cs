/*
 * Maps one entity type to and from ADO.NET rows and command parameters.
 */
using System.Data;

namespace DataRabbit.DBAccessing.Mapping
{
    public interface IORMapping<TEntity>
    {
        TEntity GetEntityFrom(DataRow row, bool withBlob);
        void LoadBlob(TEntity entity, DataRow row);
        void FillParameterValue(System.Data.IDbCommand command, TEntity entity);
        /// <summary>
        /// Assigns the long val as the entity's identity.
        /// </summary>
        void SetIdentity(TEntity entity, long val);
        object GetPropertyValue(TEntity entity, string propertyName);
    }
}
