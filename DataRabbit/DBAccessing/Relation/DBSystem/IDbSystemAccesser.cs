/*
 * Declares operations on whole databases: listing, backup, restore, creation and removal by name.
 */
using System.Collections.Generic;

namespace DataRabbit.DBAccessing.Relation.DBSystem
{
    public interface IDBSystemAccesser
    {
        IList<string> GetAllDbNames();
        void BackUpDb(string dbName, string bakFilePath);
        /// <summary>
        /// Takes the path first here, unlike BackUpDb.
        /// </summary>
        void RestoreDb(string bakFilePath, string dbName);
        void CreateDb(string newDbName);
        void RemoveDb(string dbName);
    }
}
