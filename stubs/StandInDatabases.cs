// Stands in for the database server's catalog of databases: a database name maps to a SQLite file,
// and nothing ever reaches for the server address that a connection string holds.
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;

namespace DataRabbit.Stubs
{
    public static class StandInDatabases
    {
        public const string FolderVariable = "DATARABBIT_STANDIN_DIR";
        public const string FolderSetting = "StandInFolder";

        /// <summary>
        /// The folder holding the database files. It is, in this order: the
        /// environment variable DATARABBIT_STANDIN_DIR; appSettings key "StandInFolder" of the
        /// running exe's config (relative paths are taken from the exe's folder); the folder
        /// "standin-db" beside the exe (AppDomain base directory).
        /// </summary>
        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable(FolderVariable);
                if (string.IsNullOrEmpty(dir))
                {
                    try { dir = ConfigurationManager.AppSettings[FolderSetting]; }
                    catch (ConfigurationException) { dir = null; }
                }
                if (string.IsNullOrEmpty(dir)) dir = "standin-db";
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir));
            }
        }

        /// <summary>Database name -> &lt;Folder&gt;/&lt;name&gt;.db (characters not allowed in a file name become '_';
        /// an existing file whose name differs only in case is taken).</summary>
        public static string PathOf(string databaseName)
        {
            if (string.IsNullOrEmpty(databaseName)) throw new ArgumentException("No database name.");
            char[] name = databaseName.Trim().ToCharArray();
            for (int i = 0; i < name.Length; i++)
                if (Array.IndexOf(Path.GetInvalidFileNameChars(), name[i]) >= 0 || name[i] == ':' || name[i] == '\\') name[i] = '_';
            string dir = Folder, file = new string(name) + ".db";
            if (Directory.Exists(dir)) // database names are case-insensitive, as on the server
                foreach (string existing in Directory.GetFiles(dir, "*.db"))
                    if (Path.GetFileName(existing).Equals(file, StringComparison.OrdinalIgnoreCase)) return existing;
            return Path.Combine(dir, file);
        }

        /// <summary>The first of the keys that the connection string sets, or null.</summary>
        public static string ValueOf(string connectionString, params string[] keys)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString ?? "";
            foreach (string key in keys)
            {
                object v;
                if (b.TryGetValue(key, out v) && v != null && v.ToString().Trim() != "") return v.ToString().Trim();
            }
            return null;
        }
    }
}
