/*
 * These tests drive the SQL Server accessers, built by DataAccesserFactory or a TransactionScope,
 * against a test database that is emptied before every test. The constructor resets the database
 * named after the class and then builds one accesser that shares the recording logger. Each test
 * creates its own tables, mostly through Run. It then checks the returned rows, which SQL text the
 * logger saw and which calls failed. Registrations in DataAccesserFactory are static, so a test
 * that changes them restores them before it ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DataRabbit;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using Xunit;

namespace DataRabbit.Tests
{
    /// <summary>
    /// The SQL Server path, from DataAccesserFactory or a TransactionScope down to the stand-in.
    /// </summary>
    public class SqlServerTests
    {
        /// <summary>
        /// Used only as a type argument to GetDataSchema&lt;Parent&gt;; the schema test expects
        /// that call to return the same cached schema object as the table named Parent.
        /// </summary>
        public class Parent { }

        /// <summary>
        /// Collects the SQL text of executed statements in Actions and of failed ones in Failures;
        /// the accesser and the schema-file factory write to it, and the tests assert on both
        /// lists.
        /// </summary>
        private readonly RecordingLogger logger = new RecordingLogger();
        /// <summary>
        /// Built once per test by the constructor and reused by Run and by most tests.
        /// </summary>
        private readonly IDataAccesser accesser;

        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets a freshly reset database,
        /// a new logger and a new accesser.
        /// </summary>
        public SqlServerTests()
        {
            // Each test starts from an empty stand-in database in this process's temp folder.
            StandInTestDatabase.Fresh(nameof(SqlServerTests));
            this.accesser = DataAccesserFactory.CreateDataAccesser(Config(), true, this.logger, null);
        }

        /// <summary>
        /// The database name must match the name passed to StandInTestDatabase.Fresh; the factory
        /// test shows that naming another database leaves Connectionable false.
        /// </summary>
        private static DataConfiguration Config()
        {
            return new DataConfiguration(DataBaseType.SqlServer, "localhost", "sa", "pw", nameof(SqlServerTests), null);
        }

        /// <summary>
        /// Commands run in the given order, each through a new relation accesser, so later commands
        /// may rely on tables or procedures that earlier ones created.
        /// </summary>
        private void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                this.accesser.GetRelationAccesser(null).DoCommand(command);
            }
        }

        /// <summary>
        /// Row order is kept, so assertions on the result also check the sort order.
        /// Convert.ToInt32 accepts whatever numeric type the provider returns. The column argument
        /// lets aliased keys such as "No" be read.
        /// </summary>
        private static int[] Ids(DataTable dt, string column = "ID")
        {
            return dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[column])).ToArray();
        }

        [Fact]
        public void Factory_CreatesAccessersAndManagesKinds()
        {
            DataBaseSchema dbSchema = new DataBaseSchema();
            IDataAccesser withSchema = DataAccesserFactory.CreateDataAccesser(Config(), false, this.logger, dbSchema);
            Assert.True(withSchema.Connectionable);

            string connStr = "Data Source=localhost;Initial Catalog=" + nameof(SqlServerTests) + ";User ID=sa;Password=pw";
            // Builds the accesser from a raw connection string that points at the same database
            // the configuration names.
            IDataAccesser byConnStr = DataAccesserFactory.CreateDataAccesser(DataBaseType.SqlServer, connStr, true, null);
            Assert.True(byConnStr.Connectionable);

            DataConfiguration db2 = Config();
            db2.DataBaseType = DataBaseType.DB2;
            // No accesser type is registered for DB2, so the factory returns null instead of
            // throwing.
            Assert.Null(DataAccesserFactory.CreateDataAccesser(db2, true));
            // Mapping DB2 to the SQL Server accesser type makes the DB2 configuration produce that
            // type until Remove undoes the mapping.
            DataAccesserFactory.Register(DataBaseType.DB2, withSchema.GetType());
            Assert.Contains(DataBaseType.DB2, DataAccesserFactory.DataBaseTypeList);
            Assert.IsType(withSchema.GetType(), DataAccesserFactory.CreateDataAccesser(db2, true));
            DataAccesserFactory.Remove(DataBaseType.DB2);
            Assert.DoesNotContain(DataBaseType.DB2, DataAccesserFactory.DataBaseTypeList);
            Assert.Null(DataAccesserFactory.CreateDataAccesser(db2, true));

            // A folder holding only the stand-in's assembly registers its accessers again.
            string dir = Path.Combine(Path.GetTempPath(), "rabbits" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(withSchema.GetType().Assembly.Location, Path.Combine(dir, Path.GetFileName(withSchema.GetType().Assembly.Location)));
            // The SqlServer registration is removed first, so the assertion below can only pass if
            // LoadDataRabbits registers it again from the copied assembly.
            DataAccesserFactory.Remove(DataBaseType.SqlServer);
            DataAccesserFactory.LoadDataRabbits(dir);
            // The folder is deleted straight after loading; creating an accesser afterwards does
            // not need it.
            Directory.Delete(dir, true);
            Assert.IsType(withSchema.GetType(), DataAccesserFactory.CreateDataAccesser(Config(), true));

            // The connection goes to the database that the configuration names.
            DataConfiguration missing = Config();
            missing.DataBaseName = "NoSuchDatabase";
            Assert.False(DataAccesserFactory.CreateDataAccesser(missing, true).Connectionable);
        }

        [Fact]
        public void ElementFactory_SpeaksSqlServer()
        {
            // Only the formatting, type mapping and parameter building are exercised here, so the
            // connection string never has to reach a server.
            SqlElementFactory factory = new SqlElementFactory("Data Source=h;Initial Catalog=d", 17, this.logger);
            Assert.Equal("[Name]", factory.FormatFiledSafely("Name"));
            // An enum maps to its underlying integer type, so DayOfWeek becomes Int.
            Assert.Equal(SqlDbType.Int, factory.ConvertToLocalDbType(typeof(DayOfWeek)));
            Assert.Equal("nvarchar", factory.ConvertToLocalDbTypeString(typeof(string)));
            Assert.Equal("bit", factory.ConvertToLocalDbTypeString(typeof(bool)));
            Assert.Equal("datetime", factory.ConvertToLocalDbTypeString(typeof(DateTime)));
            Assert.Equal("varbinary", factory.ConvertToLocalDbTypeString(typeof(byte[])));

            // For an output parameter with a null value, the value becomes DBNull. The explicit
            // string type gives NVarChar with Size -1, and "@" is prefixed to the name.
            SqlParameter output = (SqlParameter)factory.NewParameter("Name", null, ParameterDirection.Output, typeof(string), "Name");
            Assert.Equal("@Name", output.ParameterName);
            Assert.Equal(DBNull.Value, output.Value);
            Assert.Equal(SqlDbType.NVarChar, output.SqlDbType);
            Assert.Equal(-1, output.Size);
            // A name that already starts with "@" keeps a single prefix, and the Int type is
            // inferred from the boxed value 5.
            SqlParameter input = (SqlParameter)factory.NewParameter("@Qty", 5, ParameterDirection.Input);
            Assert.Equal("@Qty", input.ParameterName);
            Assert.Equal(SqlDbType.Int, input.SqlDbType);
            // A ColumnSchema supplies the parameter name, the SQL type and SourceColumn all at
            // once.
            SqlParameter bySchema = (SqlParameter)factory.NewParameter(new ColumnSchema("Price", typeof(decimal)), 2.5m);
            Assert.Equal("@Price", bySchema.ParameterName);
            Assert.Equal(SqlDbType.Decimal, bySchema.SqlDbType);
            Assert.Equal("Price", bySchema.SourceColumn);
        }

        [Fact]
        public void RelationAccesser_LogsCommandsQueriesAndFailures()
        {
            IRelationAccesser relation;
            using (TransactionScope scope = new TransactionScope(this.accesser))
            {
                // The accesser is created inside the scope but used after the scope is disposed,
                // and the commands below still run.
                relation = scope.NewRelationAccesser();
            }
            relation.DoCommand("create table R (ID int primary key, Name nvarchar(20))");
            relation.DoCommand("insert into R values (1, 'a')");
            relation.DoCommand("insert into R values (2, 'b')");
            Assert.Equal(new[] { 1, 2 }, Ids(relation.DoQuery("select * from R order by ID").Tables[0]));
            IDictionary<string, object> values = new Dictionary<string, object> { { "id", 2 } };
            // Placeholders marked with ":" are rewritten to "@" parameters, which is the text the
            // logger records, as the assertion on "@id" shows.
            DataSet ds = relation.ExcuteRegularQuery("select Name from R where ID = :id", ":", values);
            Assert.Equal("b", ds.Tables[0].Rows[0][0]);
            Assert.Equal(2, Convert.ToInt32(relation.DoScalar("select count(*) from R")));
            Assert.Contains("insert into R values (2, 'b')", this.logger.Actions);
            Assert.Contains("select Name from R where ID = @id", this.logger.Actions);

            Assert.ThrowsAny<Exception>(() => relation.DoQuery("select * from NoSuchTable"));
            Assert.ThrowsAny<Exception>(() => relation.DoCommand("delete from NoSuchTable"));
            Assert.ThrowsAny<Exception>(() => relation.DoScalar("select count(*) from NoSuchTable"));
            // Each failing call throws, and Failures holds exactly these three statements in call
            // order. None of the earlier successful statements appear in it.
            Assert.Equal(new[] { "select * from NoSuchTable", "delete from NoSuchTable", "select count(*) from NoSuchTable" }, this.logger.Failures);
        }

        [Fact]
        public void TableAccesser_ReadsWritesAndCommitsRows()
        {
            Run("create table Item (ID int identity(1,1) primary key, Name nvarchar(20), Qty int)");
            ITableAccesser table = this.accesser.GetTableAccesser("Item", null);
            // The accesser reports the table name in upper case, whatever case was passed in.
            Assert.Equal("ITEM", table.TableName);
            Assert.Equal(new[] { "ID", "Name", "Qty" }, table.GetEmptyTable().Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            foreach (string name in new[] { "a", "b", "c" })
            {
                DataRow row = table.NewRow();
                row["Name"] = name;
                row["Qty"] = name == "a" ? 1 : 5;
                // ID is an identity column, so the database assigns 1, 2 and 3 in insertion order.
                table.Insert(row);
            }
            Assert.Equal(3, table.GetRecordsCount(""));
            Assert.Equal(2, table.GetRecordsCount("where Qty = 5"));
            Assert.Equal(2, Convert.ToInt32(table.GetOne("where Name = 'b'")["ID"]));
            // GetOne returns null when no row matches.
            Assert.Null(table.GetOne("where Name = 'z'"));
            Assert.Equal(new[] { 2, 3 }, Ids(table.Get("where Qty > 1 order by ID").Tables[0]));

            // CommitData applies every kind of row change in one call: row 1 is renamed, row 2 is
            // deleted, and a new row gets identity 4. That leaves a2, c and d.
            DataTable dt = table.Get("order by ID").Tables[0];
            dt.Rows[0]["Name"] = "a2";
            dt.Rows[1].Delete();
            DataRow added = dt.NewRow();
            added["Name"] = "d";
            added["Qty"] = 7;
            dt.Rows.Add(added);
            table.CommitData(dt);
            Assert.Equal(new[] { "a2", "c", "d" }, table.Get("order by ID").Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["Name"]));

            // Inside a transaction the commit waits for the scope: rolled back, nothing is kept.
            using (TransactionScope scope = new TransactionScope(this.accesser, true))
            {
                // The accesser from the scope sees its own uncommitted delete, so the count is 2
                // inside the scope. Once the scope is disposed without a commit, the count is back
                // to 3.
                ITableAccesser inTrans = scope.NewTableAccesser("Item");
                DataTable all = inTrans.Get("").Tables[0];
                all.Rows[0].Delete();
                inTrans.CommitData(all);
                Assert.Equal(2, inTrans.GetRecordsCount(""));
            }
            Assert.Equal(3, table.GetRecordsCount(""));

            // The rows left are 1 (Qty 1), 3 (Qty 5) and 4 (Qty 7), so this delete removes only ID
            // 3 and leaves IDs 1 and 4.
            table.Delete("where Qty = 5");
            Assert.Equal(new[] { 1, 4 }, Ids(table.Get("order by ID").Tables[0]));
            table.Clear();
            // Both null and "" are accepted as an empty condition.
            Assert.Equal(0, table.GetRecordsCount(null));
        }

        [Fact]
        public void SPAccesser_RunsProceduresWithOutputs()
        {
            Run("create table Stock (ID int primary key, Qty int)", "insert into Stock values (1, 4)", "insert into Stock values (2, 9)");
            // Each procedure is created by its own command in a separate call, so one batch never
            // holds two CREATE PROCEDURE statements.
            Run("CREATE PROCEDURE AddStock @id int, @qty int, @total int OUTPUT AS update Stock set Qty = Qty + @qty where ID = @id; select Qty as total from Stock where ID = @id",
                "CREATE PROCEDURE StockAbove @min int, @cnt int OUTPUT AS select ID, (select count(*) from Stock where Qty > @min) as cnt from Stock where Qty > @min order by ID");
            ISPAccesser sp = this.accesser.GetSPAccesser(null);
            IDictionary<string, object> outVals;
            // Parameter names are given without "@", and the outputs come back in outVals under
            // the same bare names. The test expects the total 4 + 3 = 7 for stock ID 1.
            sp.ExcuteNoneQuery("AddStock", new List<SPParameter> { new SPParameter("id", 1), new SPParameter("qty", 3), new SPParameter("total", null, ParameterDirection.Output, typeof(int)) }, out outVals);
            Assert.Equal(7, Convert.ToInt32(outVals["total"]));
            // After the update, stock quantities are 7 and 9, and both are above 5. So the query
            // returns IDs 1 and 2, and the cnt output is 2.
            DataSet ds = sp.ExcuteQuery("StockAbove", new List<SPParameter> { new SPParameter("min", 5), new SPParameter("cnt", null, ParameterDirection.Output, typeof(int)) }, out outVals);
            Assert.Equal(new[] { 1, 2 }, Ids(ds.Tables[0]));
            Assert.Equal(2, Convert.ToInt32(outVals["cnt"]));
            // outVals holds only the output parameter; the input min is not included.
            Assert.Single(outVals);
        }

        [Fact]
        public void SchemaAccesser_ReadsAndChangesTables()
        {
            IDataSchemaAccesser sa = this.accesser.GetDataSchemaAccesser(null);
            DataSchema parent = new DataSchema();
            parent.AddColumnSchema(new ColumnSchema("ID", typeof(int)) { IsPrimaryKey = true, AutoIncreased = true, AllowNull = false });
            parent.AddColumnSchema(new ColumnSchema("Name", typeof(string)) { MaxLength = 30, AllowNull = false });
            parent.AddColumnSchema(new ColumnSchema("Note", typeof(string)));
            // The third argument decides whether foreign keys are created: Child is created with
            // its key and Loose without, although both use the same schema.
            sa.CreateTable("Parent", parent, true);
            DataSchema child = new DataSchema();
            child.AddColumnSchema(new ColumnSchema("ID", typeof(int)) { IsPrimaryKey = true, AllowNull = false });
            child.AddColumnSchema(new ColumnSchema("ParentID", typeof(int)));
            child.AddForeignKey(new ForeignKey { Name = "ParentID", ParentTable = "Parent", ParentPKey = "ID" });
            sa.CreateTable("Child", child, true);
            sa.CreateTable("Loose", child, false);

            DataSchema read = sa.GetDataSchema("Parent");
            Assert.Equal(new[] { "ID", "Name", "Note" }, read.ColumnSchemaList.Select(c => c.ColumnName));
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(string) }, read.ColumnSchemaList.Select(c => c.ColumnType));
            Assert.Equal(new[] { "ID" }, read.PKeyList);
            Assert.Equal("ID", read.AutoIncreasedColumn);
            Assert.Equal(30, read.GetColumnSchema("Name").MaxLength);
            // ID and Name were declared non-null, while Note kept the default and reads back as
            // nullable.
            Assert.Equal(new[] { false, false, true }, read.ColumnSchemaList.Select(c => c.AllowNull));
            ForeignKey fk = Assert.Single(sa.GetDataSchema("Child").ForeignKeyList);
            Assert.Equal(new[] { "ParentID", "Parent", "ID" }, new[] { fk.Name, fk.ParentTable, fk.ParentPKey });
            Assert.Empty(sa.GetDataSchema("Loose").ForeignKeyList);
            // The generic lookups return the same instance as the lookup by name, which shows the
            // schema comes from the cache.
            Assert.Same(read, ((IDataSchemaGetter)sa).GetDataSchema<Parent>());
            Assert.Same(read, ((IDataSchemaGetter)sa).GetDataSchema<Parent>("ID", true));

            // The schema is cached until ClearCache.
            Run("alter table Parent add Extra int");
            Assert.False(sa.GetDataSchema("Parent").Contains("Extra"));
            sa.ClearCache();
            Assert.True(sa.GetDataSchema("Parent").Contains("Extra"));

            Run("create view ParentView as select ID, Name from Parent");
            Run("create trigger ParentLog after insert on Parent begin update Parent set Note = 'x' where ID = new.ID; end");
            Assert.Equal(new[] { "ParentLog" }, sa.GetTriggers("Parent"));
            Assert.Empty(sa.GetTriggers("Child"));
            // The table lookup ignores case.
            Assert.True(sa.IsTableExist("parent"));
            Assert.Contains("ParentView", sa.GetViews());
            // Views are listed apart from tables.
            Assert.DoesNotContain("ParentView", sa.GetTableNames());
            Assert.Equal(new[] { "ID", "Name" }, sa.GetDataSchemaOfView("ParentView").ColumnSchemaList.Select(c => c.ColumnName));
            DataBaseSchema all = sa.GetCompleteDataBaseSchema();
            Assert.True(all.Tables.ContainsKey("Child") && all.Views.ContainsKey("ParentView"));
            // The complete database schema reuses the cached table schema instances rather than
            // reading new ones.
            Assert.Same(sa.GetDataSchema("Child"), all.Tables["Child"]);

            sa.DropTable("Loose");
            Assert.False(sa.IsTableExist("Loose"));
        }

        [Fact]
        public void SchemaFile_AnswersWithoutTheCatalog()
        {
            DataBaseSchema dbSchema = new DataBaseSchema();
            // Ghost and GhostView exist only in the schema file and are never created in the
            // database.
            dbSchema.Tables["Ghost"] = new DataSchema();
            dbSchema.Tables["Ghost"].AddColumnSchema(new ColumnSchema("X", typeof(int)));
            dbSchema.Views["GhostView"] = new DataSchema();
            string fileName = "SqlServerTests.schema";
            StandInTestDatabase.WriteSchemaFile(fileName, dbSchema);

            DataConfiguration config = Config();
            config.DataBaseSchemaFileName = fileName;
            // Initialize must run after the configuration and logger are set and before
            // NewTransactionScope.
            TransactionScopeFactory factory = new TransactionScopeFactory(config);
            factory.DBOperationLogger = this.logger;
            factory.Initialize();
            using (TransactionScope scope = factory.NewTransactionScope())
            {
                IDataSchemaAccesser sa = scope.NewDataSchemaAccesser();
                Assert.Equal("X", Assert.Single(sa.GetDataSchema("ghost").ColumnSchemaList).ColumnName);
                Assert.Empty(sa.GetDataSchemaOfView("GhostView").ColumnSchemaList);
                // No SQL was logged, so both answers came from the schema file, and the lookup of
                // "ghost" matched "Ghost" despite the case.
                Assert.Empty(this.logger.Actions);
            }
        }

        [Fact]
        public void Pager_PagesWithAndWithoutWhere()
        {
            Run("create table Page (ID int primary key, Name nvarchar(10))");
            IRelationAccesser relation = this.accesser.GetRelationAccesser(null);
            for (int i = 1; i <= 7; i++)
            {
                IDictionary<string, object> values = new Dictionary<string, object> { { "id", i }, { "name", "n" + i } };
                // Rows are inserted through ":" placeholders, giving IDs 1 to 7 with names n1 to
                // n7.
                relation.ExcuteRegularQuery("insert into Page values (:id, :name)", ":", values);
            }
            IPagerManager pager = this.accesser.GetPagerManager(new PagerParameters("Page", "ID", null, null, null, 3, 2, true));
            // Seven rows in pages of 3 give ceil(7 / 3) = 3 pages; the last page holds only ID 7,
            // and page index 3 is beyond the end and returns null.
            Assert.Equal(new[] { 7, 3 }, new[] { pager.ItemCount, pager.PageCount });
            Assert.Equal(new[] { 1, 2, 3 }, Ids(pager.GetPage(0)));
            Assert.Equal(new[] { 7 }, Ids(pager.GetPage(2)));
            Assert.Null(pager.GetPage(3));
            // This pager returns the same table object for a repeated page, while the second pager
            // below builds a new one on each call.
            Assert.Same(pager.GetPage(0), pager.GetPage(0));

            // ID is renamed "No" and Name keeps its name because its alias is null. The condition
            // ID > 2 leaves 5 rows, which makes 2 pages. Rows come in descending order here: 7, 6,
            // 5, then 4, 3.
            pager = this.accesser.GetPagerManager(new PagerParameters("Page", "ID", new[] { "ID", "Name" }, new[] { "No", null }, "where ID > 2", 3, 0, false));
            Assert.Equal(new[] { 5, 2 }, new[] { pager.ItemCount, pager.PageCount });
            Assert.Equal(new[] { 7, 6, 5 }, Ids(pager.GetPage(0), "No"));
            Assert.Equal(new[] { 4, 3 }, Ids(pager.GetPage(1), "No"));
            Assert.NotSame(pager.GetPage(1), pager.GetPage(1));

            // The key among the fields without an alias array; a later filtered page of fields without the key.
            Assert.Equal(new[] { 1, 2, 3 }, Ids(this.accesser.GetPagerManager(new PagerParameters("Page", "ID", new[] { "ID", "Name" }, null, null, 3, 0, true)).GetPage(0)));
            // With only Name selected and ID > 2, the rows are 3 to 7 in ascending order. Page 1
            // with size 3 therefore holds IDs 6 and 7, which is why the names are n6 and n7.
            DataTable names = this.accesser.GetPagerManager(new PagerParameters("Page", "ID", new[] { "Name" }, null, "where ID > 2", 3, 0, true)).GetPage(1);
            Assert.Equal(new[] { "n6", "n7" }, names.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
        }
    }
}
