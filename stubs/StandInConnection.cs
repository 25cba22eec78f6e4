// Stands in for SqlConnection / OracleConnection and their transactions: an ADO.NET connection
// over a SQLite file (Mono.Data.Sqlite) chosen by the database name in the connection string.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace DataRabbit.Stubs
{
    public sealed class StandInConnection : DbConnection
    {
        /// <summary>Seconds a statement waits for another connection's lock before failing.</summary>
        public const int BusyTimeoutSeconds = 30;
        private string connectionString = "";
        private string database;
        private bool create;
        private SqliteConnection inner;

        public StandInConnection(StandInDialect dialect, string connectionString) { Dialect = dialect; ConnectionString = connectionString; }

        /// <summary>A connection to the named database, without a connection string; its Open creates
        /// the database when missing, as CREATE DATABASE before a script would.</summary>
        public static StandInConnection ForDatabase(StandInDialect dialect, string databaseName)
        {
            StandInConnection c = new StandInConnection(dialect, "");
            c.database = databaseName;
            c.create = true;
            return c;
        }

        public StandInDialect Dialect { get; private set; }
        public SqliteConnection Inner { get { return inner; } }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                database = connectionString.Trim() == "" ? null : Dialect.DatabaseNameOf(connectionString);
            }
        }

        public override string Database { get { return database; } }
        public override string DataSource { get { return StandInDatabases.PathOf(database); } }
        public override string ServerVersion { get { return "SQLite " + SqliteConnection.SQLiteVersion; } }
        public override ConnectionState State { get { return inner == null ? ConnectionState.Closed : inner.State; } }

        /// <summary>Opens the file (a missing one fails as on the server, unless ForDatabase made the
        /// connection: then it is created) in WAL mode, so that readers never wait for
        /// a writing transaction, with foreign keys enforced and a busy timeout for writers.</summary>
        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            Close();
            string path = StandInDatabases.PathOf(database);
            if (!create && !File.Exists(path)) throw new InvalidOperationException("Cannot open database \"" + database + "\" requested by the login. The login failed.");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b["Data Source"] = path;
            b["Journal Mode"] = "Default"; // else Mono sets journal_mode=DELETE at every open
            inner = new SqliteConnection(b.ConnectionString);
            inner.Open();
            using (SqliteCommand c = inner.CreateCommand())
            {
                c.CommandText = "PRAGMA foreign_keys = ON; PRAGMA busy_timeout = " + BusyTimeoutSeconds * 1000 + "; PRAGMA journal_mode = WAL";
                c.ExecuteNonQuery();
            }
        }

        public override void Close() { if (inner != null) inner.Dispose(); inner = null; }
        public override void ChangeDatabase(string databaseName) { Close(); database = databaseName; Open(); }

        /// <summary>Every level takes SQLite's write lock at BEGIN (BEGIN IMMEDIATE), so two writing
        /// transactions queue up instead of failing half-way; readers elsewhere are not blocked.</summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
            return new StandInTransaction(this, inner.BeginTransaction(false), isolationLevel);
        }

        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        private readonly IsolationLevel level;

        internal StandInTransaction(StandInConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            this.connection = connection;
            this.level = level == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : level;
            Inner = inner;
        }

        public SqliteTransaction Inner { get; private set; }
        /// <summary>Null once committed or rolled back, as with SqlTransaction.</summary>
        protected override DbConnection DbConnection { get { return Inner == null ? null : connection; } }
        public override IsolationLevel IsolationLevel { get { return level; } }

        public override void Commit() { Ended().Commit(); }
        public override void Rollback() { Ended().Rollback(); }

        private SqliteTransaction Ended()
        {
            SqliteTransaction t = Inner;
            if (t == null) throw new InvalidOperationException("The transaction has already ended.");
            Inner = null;
            return t;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Inner != null && connection.State == ConnectionState.Open) Rollback();
            base.Dispose(disposing);
        }
    }
}
