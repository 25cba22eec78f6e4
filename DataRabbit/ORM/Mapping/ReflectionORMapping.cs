/*
 * Maps rows to and from TEntity by reflection, using schema read once at construction. The
 * constructor caches the auto-increment column name and blob column list; the other methods hand
 * the work to DataHelper and ReflectionHelper.
 */
using System.Collections.Generic;
using System.Data;

using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Relation;

using ESBasic;
using ESBasic.Helpers;

namespace DataRabbit.ORM.Mapping
{
    /// <summary>
    /// 通过反射实现的，在线映射.
    /// </summary>
    public class ReflectionORMapping<TEntity> : IORMapping<TEntity>
    {
        private string autoIncreasedColumnName = null;
        private IList<string> blobColumnList = new List<string>();//需要在fill的时候，直接load的字段.

        public ReflectionORMapping(DataRabbit.DBAccessing.Schema.IDataSchemaAccesser dataSchemaAccesser)
        {
            // The schema is looked up by the entity's simple class name, so the table must carry
            // that name.
            DataRabbit.DBAccessing.Schema.DataSchema dataSchema = dataSchemaAccesser.GetDataSchema(TypeHelper.GetClassSimpleName(typeof(TEntity)));

            //---------------AutoIncreaseColumn 名称-------------------
            this.autoIncreasedColumnName = dataSchema.AutoIncreasedColumn;

            //--------------数据库所有Blob列的集合--------------------
           //下面生成的集合可能不全，因为数据库的列未必完全映射到对象
            this.blobColumnList = dataSchema.BlobColumnList;
        }

        public TEntity GetEntityFrom(System.Data.DataRow row, bool withBlob)
        {       
            return DataHelper.ConvertRowToObject<TEntity>(row);
        }
        /// <summary>
        /// Only columns in the cached blob list are refreshed from the row.
        /// </summary>
        public void LoadBlob(TEntity entity, System.Data.DataRow row)
        {
            DataHelper.RefreshEntityFields(entity, row, this.blobColumnList);
        }
        public void FillParameterValue(System.Data.IDbCommand command, TEntity entity)
        {
            DataHelper.FillCommandParameterValue(command, entity);
        }
        public void SetIdentity(TEntity entity, long val)
        {
            // Relies on a property named exactly like the auto-increment column.
            ReflectionHelper.SetProperty(entity, this.autoIncreasedColumnName, val);
        }
        public object GetPropertyValue(TEntity entity, string propertyName)
        {
            return DataHelper.GetColumnValue(entity, propertyName);
        }
    }

}
