/*
 * Converts between ADO.NET data (DataRow, IDbCommand) and TEntity objects by handing each
 * operation to the DataHelper and ReflectionHelper utilities. The constructor copies the
 * auto-increment column name and blob column list from one DataSchema. SetIdentity and LoadBlob
 * later read these, so each instance is tied to that schema.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using ESBasic.Helpers;
using System.Linq.Expressions;

namespace DataRabbit.DBAccessing.Mapping
{    
    /// <summary>
    /// 使用反射实现的IORMapping.
    /// </summary>
    public class ReflectionORMapping<TEntity> : IPropertyQuicker<TEntity>, IORMapping<TEntity>
    {
        /// <summary>
        /// Names the entity property that SetIdentity writes the database-generated key into.
        /// </summary>
        private string autoIncreasedColumnName = null;
        private IList<String> blobColumnList = new List<string>();
        public ReflectionORMapping(DataRabbit.DBAccessing.Schema.DataSchema schema)        
        {
            autoIncreasedColumnName = schema.AutoIncreasedColumn;
            blobColumnList = schema.BlobColumnList;
        }      


        #region IORMapping<TEntity> 成员

        public TEntity GetEntityFrom(DataRow row, Boolean withBlob)
        {            
            return DataHelper.ConvertRowToObject<TEntity>(row);
        }

        public void LoadBlob(TEntity entity, DataRow row)
        {
            // Passes the schema's blob column list so only those columns are copied from the row
            // onto an entity that already exists.
            DataHelper.RefreshEntityFields(entity, row, blobColumnList);
        }

        public void FillParameterValue(IDbCommand command, TEntity entity)
        {
            DataHelper.FillCommandParameterValue(command, entity);            
        }

        public void SetIdentity(TEntity entity, long val)
        {
            // The generated key arrives as a long and is written to the property named by the
            // schema's auto-increment column.
            ReflectionHelper.SetProperty(entity, this.autoIncreasedColumnName, val);
        }

        public object GetPropertyValue(TEntity entity, string propertyName)
        {
            return DataHelper.GetColumnValue(entity, propertyName);
        }

        public void SetPropertyValue(TEntity entity, string propertyName, object propertyValue)
        {
            ReflectionHelper.SetProperty(entity, propertyName, propertyValue);
        }

        public TEntity NewEntity()
        {
            // Activator.CreateInstance<TEntity> needs TEntity to have a public parameterless
            // constructor and throws at run time otherwise.
            return Activator.CreateInstance<TEntity>();
        }
        #endregion
    }
}
