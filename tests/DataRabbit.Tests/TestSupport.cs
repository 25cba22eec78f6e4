using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;
using DataRabbit.Stubs;
using ESBasic.Helpers;
using Xunit;

// DataAccesserFactory keeps its kinds in a static dictionary without a lock, and the test classes
// register the stand-in there: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataRabbit.Tests
{
    internal static class StandInTestDatabase
    {
        /// <summary>
        /// Registers the stand-in on the process's own folder, shared by the test classes, and
        /// creates the named database anew, empty (as CREATE DATABASE would); returns the folder.
        /// </summary>
        internal static string Fresh(string dbName)
        {
            string dbFolder = Path.Combine(Path.GetTempPath(), "DataRabbitTests" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dbFolder);
            Environment.SetEnvironmentVariable(StandInDatabases.FolderVariable, dbFolder);
            StandIn.Register();
            File.Delete(StandInDatabases.PathOf(dbName));
            ScriptLoader.Run(StandInDialect.SqlServer, dbName, "", null);
            return dbFolder;
        }

        /// <summary>Writes a schema file as EntityCreatorForm does, into the program's folder where
        /// the factory reads a DataConfiguration's DataBaseSchemaFileName; returns its path.</summary>
        internal static string WriteSchemaFile(string fileName, DataBaseSchema schema)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\" + fileName;
            FileHelper.WriteBuffToFile(SerializeHelper.SerializeObject(schema), path);
            return path;
        }
    }

    /// <summary>Records the commands, the failed commands and the business orders it is handed.</summary>
    internal class RecordingLogger : IDBOperationLogger
    {
        public readonly List<string> Actions = new List<string>();
        public readonly List<string> Failures = new List<string>();
        public readonly List<string> Orders = new List<string>();
        public bool LogAllActionEnabled { set { } }
        public void LogAllAction(string cmdText) { this.Actions.Add(cmdText); }
        public bool LogBusinessOrderEnabled { set { } }
        public void LogBusinessOrder(IList<string> tableList) { this.Orders.Add(string.Join(",", tableList)); }
        public void LogException(Exception ee, string methodName, string cmdText, IDataParameterCollection parameters) { this.Failures.Add(cmdText); }
    }
}
