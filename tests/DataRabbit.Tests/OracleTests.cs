/*
 * Runs the library's Oracle support against a fresh database per test, since xUnit builds a new
 * OracleTests instance for every test and this constructor rebuilds the schema each time. The
 * constructor creates two parent tables and the child ORABOOK, which has an auto-increased ID and
 * three foreign keys. Each test then drives one surface of the accesser against it: element
 * factory, schema reader, table accesser, ORM or pager. Rows are added through InsertBooks, and
 * the assertions expect IDs 1, 2, 3 in insert order. ORABOOK uses decimal properties, so filters
 * and expected IDs use decimal literals such as 2m.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using Xunit;

namespace DataRabbit.Tests.Oracle
{
    /// <summary>OracleClient gives NUMBER columns as decimal, and the emitted mapping unboxes them
    /// into the property's type.</summary>
    public class ORABOOK
    {
        private decimal id;
        /// <summary>
        /// InsertBooks leaves ID at 0; the assertions expect the table's trigger to replace it with
        /// the next sequence value.
        /// </summary>
        public decimal ID { get { return this.id; } set { this.id = value; } }
        private string name;
        public string NAME { get { return this.name; } set { this.name = value; } }
        private decimal price;
        public decimal PRICE { get { return this.price; } set { this.price = value; } }
    }

    public class OracleTests
    {
        private const string DbName = "OracleTests";
        private readonly IDataAccesser accesser;
        private readonly IDataSchemaAccesser schemaAccesser;

        public OracleTests()
        {
            // Called before any accesser exists, so the CreateTable calls below run on a database
            // of this name that holds none of these tables yet.
            StandInTestDatabase.Fresh(DbName);
            DataConfiguration config = new DataConfiguration(DataBaseType.Oracle, null, "scott", "tiger", null, DbName);
            this.accesser = DataAccesserFactory.CreateDataAccesser(config, true);
            this.schemaAccesser = this.accesser.GetDataSchemaAccesser(null);

            // Oracle keeps unquoted names in upper case, so the tables are named so.
            this.schemaAccesser.CreateTable("ORAAUTHOR", Table(Column("ID", typeof(int), 0, false, true)), false);
            this.schemaAccesser.CreateTable("ORASHELF", Table(Column("ID", typeof(int), 0, false, true)), false);
            DataSchema book = Table(Column("ID", typeof(int), 0, false, true), Column("NAME", typeof(string), 40, false, false),
                Column("PRICE", typeof(decimal), 0, true, false), Column("LENT", typeof(bool), 0, true, false),
                Column("AUTHORID", typeof(int), 0, true, false), Column("SHELFID", typeof(int), 0, true, false), Column("COAUTHORID", typeof(int), 0, true, false));
            // Set after Table builds the schema because the Column helper has no flag for it; the
            // trigger test expects TRG_ORABOOK_ID to come from this.
            book.ColumnSchemaList[0].AutoIncreased = true;
            // Declared in another order than their parents were created, two of them to one parent.
            book.AddForeignKey(new ForeignKey { Name = "SHELFID", ParentTable = "ORASHELF", ParentPKey = "ID" });
            book.AddForeignKey(new ForeignKey { Name = "AUTHORID", ParentTable = "ORAAUTHOR", ParentPKey = "ID" });
            book.AddForeignKey(new ForeignKey { Name = "COAUTHORID", ParentTable = "ORAAUTHOR", ParentPKey = "ID" });
            // ORAAUTHOR and ORASHELF must already exist, because all three foreign keys point at
            // their ID columns.
            this.schemaAccesser.CreateTable("ORABOOK", book, true);
        }

        /// <summary>
        /// Columns are added in argument order, and GetDataSchema is expected to read them back in
        /// that same order.
        /// </summary>
        private static DataSchema Table(params ColumnSchema[] columns)
        {
            DataSchema schema = new DataSchema();
            foreach (ColumnSchema column in columns)
            {
                schema.AddColumnSchema(column);
            }
            return schema;
        }

        /// <summary>
        /// maxLength is only meaningful for strings; the other columns pass 0, and AutoIncreased
        /// must be set separately on the returned column.
        /// </summary>
        private static ColumnSchema Column(string name, Type type, int maxLength, bool allowNull, bool pkey)
        {
            return new ColumnSchema(name, type) { MaxLength = maxLength, AllowNull = allowNull, IsPrimaryKey = pkey };
        }

        /// <summary>
        /// Commits all rows at once at the end of one scope; an exception before Commit skips the
        /// commit.
        /// </summary>
        private void InsertBooks(int count)
        {
            using (TransactionScope scope = new TransactionScope(this.accesser, true))
            {
                IOrmAccesser<ORABOOK> orm = scope.NewOrmAccesser<ORABOOK>();
                for (int i = 1; i <= count; i++)
                {
                    // Book i gets name "b"+i and price i+0.5, e.g. count 3 gives b1/1.5, b2/2.5,
                    // b3/3.5.
                    orm.Insert(new ORABOOK { NAME = "b" + i, PRICE = i + 0.5m });
                }
                scope.Commit();
            }
        }

        [Fact]
        public void ElementFactory_speaks_Oracle_and_CommitData_writes_added_changed_and_deleted_rows()
        {
            IDataElementFactory factory = this.accesser.DataElementFactory;
            // Oracle parameters take a colon prefix, and FormatFiledSafely upper-cases the name
            // and wraps it in double quotes.
            Assert.Equal(":NAME", factory.NewParameter("NAME", "x", ParameterDirection.Input).ParameterName);
            Assert.Equal("\"NAME\"", factory.FormatFiledSafely("name"));
            // bool has no own Oracle type here and maps to number; byte[] maps to raw.
            Assert.Equal(new[] { "number(10)", "varchar2", "number", "date", "raw" },
                new[] { typeof(int), typeof(string), typeof(bool), typeof(DateTime), typeof(byte[]) }.Select(factory.ConvertToLocalDbTypeString));
            this.InsertBooks(3);

            ITableAccesser table = this.accesser.GetTableAccesser("ORABOOK", null);
            // The clause is appended after the select, so rows come in ID order 1, 2, 3.
            DataTable dt = table.Get("order by ID").Tables[0];
            dt.Rows[0]["NAME"] = "changed";
            // Row 0 (ID 1) is changed and row 1 (ID 2) is deleted; CommitData has to issue one
            // update, one delete and one insert.
            dt.Rows[1].Delete();
            DataRow added = dt.NewRow();
            // The 0 given here is replaced by the trigger, which yields 4, the value after 1 to 3.
            added["ID"] = 0;
            added["NAME"] = "added";
            dt.Rows.Add(added);
            table.CommitData(dt);

            // The key "id" has no colon; the SQL text writes :id and ":" is passed on its own
            // beside the values.
            IDictionary<string, object> values = new Dictionary<string, object> { { "id", 4m } };
            Assert.Equal("added", this.accesser.GetRelationAccesser(null).ExcuteRegularQuery("select NAME from ORABOOK where ID = :id", ":", values).Tables[0].Rows[0][0]);
            // ID 1 is renamed, ID 2 is gone, ID 3 is untouched and ID 4 is the added row.
            Assert.Equal(new[] { "1 changed", "3 b3", "4 added" }, table.Get("order by ID").Tables[0].Rows.Cast<DataRow>().Select(r => r["ID"] + " " + r["NAME"]));
        }

        [Fact]
        public void GetDataSchema_reads_back_types_lengths_nullability_comments_and_keys()
        {
            // The doubled quote escapes the apostrophe inside the SQL literal, so the stored
            // comment is "the book's name".
            this.accesser.GetRelationAccesser(null).DoCommand("COMMENT ON COLUMN ORABOOK.NAME IS 'the book''s name'");

            DataSchema schema = this.schemaAccesser.GetDataSchema("ORABOOK");

            Assert.Equal(new[] { "ID", "NAME", "PRICE", "LENT", "AUTHORID", "SHELFID", "COAUTHORID" }, schema.ColumnSchemaList.Select(c => c.ColumnName));
            // Each type is read back as declared, including bool, which was stored as number.
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(decimal), typeof(bool), typeof(int), typeof(int), typeof(int) }, schema.ColumnSchemaList.Select(c => c.ColumnType));
            Assert.Equal(new[] { "ID" }, schema.PKeyList);
            ColumnSchema name = schema.GetColumnSchema("NAME");
            Assert.Equal(40, name.MaxLength);
            Assert.False(name.AllowNull);
            Assert.True(schema.GetColumnSchema("PRICE").AllowNull);
            Assert.Equal("the book's name", name.Comment);
            // A column without a comment reads back as an empty string, not null.
            Assert.Equal("", schema.GetColumnSchema("PRICE").Comment);
            // Each foreign key names its own column and parent.
            Assert.Equal(new[] { "SHELFID ORASHELF ID", "AUTHORID ORAAUTHOR ID", "COAUTHORID ORAAUTHOR ID" },
                schema.ForeignKeyList.Select(f => f.Name + " " + f.ParentTable + " " + f.ParentPKey));
        }

        [Fact]
        public void Tables_views_and_the_trigger_of_the_auto_increased_column_are_listed()
        {
            // Created after the tables, so GetTableNames has to leave it out and GetViews has to
            // return only it.
            this.accesser.GetRelationAccesser(null).DoCommand("create view ORABOOKVIEW as select ID, NAME from ORABOOK");

            // The order is the order of creation in the constructor.
            Assert.Equal(new[] { "ORAAUTHOR", "ORASHELF", "ORABOOK" }, this.schemaAccesser.GetTableNames());
            Assert.Equal(new[] { "ORABOOKVIEW" }, this.schemaAccesser.GetViews());
            Assert.Equal(new[] { "TRG_ORABOOK_ID" }, this.schemaAccesser.GetTriggers("ORABOOK"));
            // ORASHELF has no auto-increased column, so no trigger was made for it.
            Assert.Empty(this.schemaAccesser.GetTriggers("ORASHELF"));
        }

        [Fact]
        public void Orm_inserts_updates_queries_and_deletes_in_a_transaction_scope()
        {
            // The trigger gives ID from the sequence, whatever the insert gave.
            this.InsertBooks(2);

            using (TransactionScope scope = new TransactionScope(this.accesser, true))
            {
                IOrmAccesser<ORABOOK> orm = scope.NewOrmAccesser<ORABOOK>();
                // Prices are 1.5 and 2.5, so only book 2 is above 2.
                IList<ORABOOK> books = orm.GetMuch(new Filter("PRICE", 2m, ComparisonOperators.Greater));
                Assert.Equal(new[] { 2m }, books.Select(b => b.ID));
                books[0].NAME = "renamed";
                orm.Update(books[0]);
                // The row with ID 1 is fetched first and then deleted as an entity.
                orm.Delete(orm.GetOne(new Filter("ID", 1m, ComparisonOperators.Equal)));
                scope.Commit();
            }

            // This scope only reads back the committed result and never commits.
            using (TransactionScope scope = new TransactionScope(this.accesser, false))
            {
                Assert.Equal(new[] { "2 renamed 2.5" }, scope.NewOrmAccesser<ORABOOK>().GetAll().Select(b => b.ID + " " + b.NAME + " " + b.PRICE));
            }
        }

        [Fact]
        public void Pager_pages_through_all_rows_or_the_rows_of_its_where_clause()
        {
            this.InsertBooks(20);

            // 20 rows at 10 per page give 2 pages; pages are indexed from 0.
            IPagerManager all = this.accesser.GetPagerManager(new PagerParameters("ORABOOK", "ID", null, null, null, 10, 0, true));
            Assert.Equal(20, all.ItemCount);
            Assert.Equal(2, all.PageCount);
            List<decimal> ids = new List<decimal>();
            for (int i = 0; i < all.PageCount; i++)
            {
                ids.AddRange(all.GetPage(i).Rows.Cast<DataRow>().Select(r => (decimal)r["ID"]));
            }
            // Paging by ID returns every ID exactly once, in order.
            Assert.Equal(Enumerable.Range(1, 20).Select(i => (decimal)i), ids);

            // Sorted by NAME, which is not the order the rows were inserted in.
            IPagerManager some = this.accesser.GetPagerManager(new PagerParameters("ORABOOK", "NAME", new[] { "ID", "NAME" }, new[] { null, "TITLE" }, "where PRICE > 9", 5, 0, true));
            Assert.Equal(12, some.ItemCount);
            DataTable page = some.GetPage(0);
            Assert.Equal(new[] { "ID", "TITLE" }, page.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "b10", "b11", "b12", "b13", "b14" }, page.Rows.Cast<DataRow>().Select(r => (string)r["TITLE"]));
            Assert.Equal(new[] { "b20", "b9" }, some.GetPage(2).Rows.Cast<DataRow>().Select(r => (string)r["TITLE"]));
        }

        [Fact]
        public void CreateTable_without_a_key_feeds_a_sequence_column_of_any_name()
        {
            // NOTENO is not a primary key, and the table gets no key at all.
            DataSchema note = Table(Column("NOTENO", typeof(int), 0, false, false), Column("TEXT", typeof(string), 20, true, false));
            note.ColumnSchemaList[0].AutoIncreased = true;
            this.schemaAccesser.CreateTable("ORANOTE", note, false);

            IRelationAccesser relation = this.accesser.GetRelationAccesser(null);
            // The 0 is replaced by the first sequence value, and NUMBER reads back as decimal 1m.
            relation.DoCommand("insert into ORANOTE(NOTENO, TEXT) values (0, 'a')");
            Assert.Equal(1m, relation.DoQuery("select NOTENO from ORANOTE").Tables[0].Rows[0][0]);
        }
    }
}
