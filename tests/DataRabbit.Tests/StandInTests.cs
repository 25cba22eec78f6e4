using System;
using System.Data;
using System.IO;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Core;
using DataRabbit.Stubs;
using Xunit;

// DataAccesserFactory keeps its kinds in a static dictionary without a lock, and the test classes
// register the stand-in there: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataRabbit.Tests
{
    /// <summary>The SQLite stand-in for SQL Server, reached through the project's own accesser.</summary>
    public class StandInTests
    {
        [Fact]
        public void ScriptLoadedTablePagesWithSelectTopThroughTheRelationAccesser()
        {
            StandIn.Register();
            string db = "StandInTest_" + Guid.NewGuid().ToString("N");
            string script = Path.GetTempFileName();
            File.WriteAllText(script,
                "CREATE TABLE [dbo].[Book] ([AutoID] [int] IDENTITY(1,1) NOT NULL, [Name] [nvarchar](20) NOT NULL,\n" +
                "  [Price] [decimal](10, 2) NULL, CONSTRAINT [PK_Book] PRIMARY KEY CLUSTERED ([AutoID] ASC))\nGO\n" +
                "insert into Book (Name, Price) values (N'A', 1.5)\ninsert into Book (Name, Price) values (N'B', 2.5)\n" +
                "insert into Book (Name, Price) values (N'C', 3.5)\ninsert into Book (Name, Price) values (N'D', 4.5)\nGO\n");
            try
            {
                Assert.Equal(0, ScriptLoader.RunFile(db, script));
                DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, "192.0.2.1", "sa", "", db, null);
                IDataAccesser accesser = DataAccesserFactory.CreateDataAccesser(config, false, null, null);
                Assert.IsType<StandInSqlAccesser>(accesser);

                DataTable page = accesser.GetRelationAccesser(null).DoQuery(
                    "select top 2 AutoID, Name, Price from Book where AutoID not in (select top 1 AutoID from Book ORDER BY AutoID ASC) ORDER BY AutoID ASC").Tables[0];

                Assert.Equal(2, page.Rows.Count);
                Assert.Equal(typeof(int), page.Columns["AutoID"].DataType);
                Assert.Equal(typeof(decimal), page.Columns["Price"].DataType);
                Assert.Equal(2, page.Rows[0]["AutoID"]);
                Assert.Equal("C", page.Rows[1]["Name"]);
                Assert.Equal(3.5m, page.Rows[1]["Price"]);
            }
            finally
            {
                File.Delete(script);
                File.Delete(StandInDatabases.PathOf(db));
            }
        }
    }
}
