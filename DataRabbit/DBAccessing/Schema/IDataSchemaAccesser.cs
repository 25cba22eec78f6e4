/*
 * Declares database-schema access: per-table and per-view schema lookups, table creation and
 * dropping, and listing of tables, views and triggers; ClearCache releases cached schema.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;

using ESBasic;
using ESBasic.Collections;

using DataRabbit.DBAccessing.Core;

namespace DataRabbit.DBAccessing.Schema
{
     /// <summary>
    /// 负责数据库架构信息的访问
    /// </summary>
    public interface IDataSchemaAccesser : ITransactionAccesser 
    {
        /// <summary>
        /// 释放Schema的缓存
        /// </summary>
        void ClearCache();
        DataSchema GetDataSchema(string table);
        DataSchema GetDataSchemaOfView(string view);
        void CreateTable(string table, DataSchema schema, bool createFKeys);
        void DropTable(string table);
        bool IsTableExist(string table);
        IList<string> GetTableNames();
        IList<string> GetViews();
        IList<string> GetTriggers(string table);
        /// <summary>
        /// Covers the whole database at once, where GetDataSchema covers one table.
        /// </summary>
        DataBaseSchema GetCompleteDataBaseSchema();
    }
}
