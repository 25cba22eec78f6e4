/*
 * Runs the ORM, relation, schema and transaction-scope API against a SQL Server database rebuilt
 * before each test. The constructor creates the member, archive, rent and note tables and seeds
 * them. Members are m1 (Ann, 1), m2 (Bob, 2) and m3 (Cid, 2, photo 1,2), m1 has two rents with
 * AutoID 1 and 2, and the archive holds a1. Most tests open a throw-away scope through Orm<T> on a
 * shared factory whose RecordingLogger collects the SQL actions and touched tables that some tests
 * inspect afterwards. Entity properties match column names. OrmNote is ISmartEntity, so the ORM
 * checks it and writes only its dirty columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using Xunit;
using AppFactory = DataRabbit.Application.TransactionScopeFactory;

namespace DataRabbit.Tests.Orm
{
    /// <summary>
    /// Rents matches no column of OrmMember; only the relation loader fills it, from OrmRent rows
    /// whose MemberID equals ID.
    /// </summary>
    public class OrmMember
    {
        private string id;
        public string ID { get { return this.id; } set { this.id = value; } }
        private string name;
        public string Name { get { return this.name; } set { this.name = value; } }
        private int level;
        public int Level { get { return this.level; } set { this.level = value; } }
        private byte[] photo;
        public byte[] Photo { get { return this.photo; } set { this.photo = value; } }
        private IList<OrmRent> rents;
        public IList<OrmRent> Rents { get { return this.rents; } set { this.rents = value; } }
    }

    /// <summary>
    /// OrmMember matches no column of OrmRent; LoadParents and LoadFamily fill it through the
    /// MemberID foreign key.
    /// </summary>
    public class OrmRent
    {
        private int autoID;
        public int AutoID { get { return this.autoID; } set { this.autoID = value; } }
        private string memberID;
        public string MemberID { get { return this.memberID; } set { this.memberID = value; } }
        private bool returned;
        public bool Returned { get { return this.returned; } set { this.returned = value; } }
        private OrmMember ormMember;
        public OrmMember OrmMember { get { return this.ormMember; } set { this.ormMember = value; } }
    }

    /// <summary>Passes its Check only with a Text; every setter marks its column dirty.</summary>
    public class OrmNote : ISmartEntity
    {
        /// <summary>
        /// Every set appends, so setting a column twice lists it twice; Clean empties the list
        /// after a write.
        /// </summary>
        private IList<string> dirty = new List<string>();
        private int id;
        private string text;
        private int stars;
        public int ID { get { return id; } set { id = value; dirty.Add("ID"); } }
        public string Text { get { return text; } set { text = value; dirty.Add("Text"); } }
        public int Stars { get { return stars; } set { stars = value; dirty.Add("Stars"); } }
        public IList<string> DirtyColumnList { get { return dirty; } }
        public void Clean() { dirty.Clear(); }
        /// <summary>
        /// With Text null the check fails, and the smart-entity test expects Insert to throw and
        /// write nothing.
        /// </summary>
        public bool Check(DataAccessType dataAccessType) { return text != null; }
    }

    /// <summary>
    /// Points is nullable so that an unset value has to go out as DBNull.
    /// </summary>
    public class OrmScore
    {
        private int? points;
        public int? Points { get { return this.points; } set { this.points = value; } }
    }

    /// <summary>
    /// No other table is created for this class; the schema-helper test expects
    /// CreateTableFormAssembly to find it in the test assembly.
    /// </summary>
    [Entity]
    public class OrmCreated
    {
        private int id;
        public int ID { get { return this.id; } set { this.id = value; } }
        private string title;
        public string Title { get { return this.title; } set { this.title = value; } }
    }

    public class OrmTests
    {
        private const string DbName = "OrmTests";
        /// <summary>
        /// Shared by every factory made through NewFactory, so the actions of all scopes in a test
        /// land in one list.
        /// </summary>
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly TransactionScopeFactory factory;

        public OrmTests()
        {
            // Each test starts from an empty stand-in database in this process's temp folder.
            StandInTestDatabase.Fresh(DbName);
            this.factory = this.NewFactory(true);
            // A scope opened without arguments keeps its writes without Commit, as the rollback
            // test shows for note 1, so the seed rows stay.
            using (TransactionScope scope = this.factory.NewTransactionScope())
            {
                IRelationAccesser ra = scope.NewRelationAccesser();
                ra.DoCommand("create table OrmMember(ID nvarchar(20) not null primary key, Name nvarchar(20) null, Level int not null, Photo varbinary(200) null)");
                ra.DoCommand("create table OrmMemberArchive(ID nvarchar(20) not null primary key, Name nvarchar(20) null, Level int not null, Photo varbinary(200) null)");
                // identity(1,1) gives the two seed rents AutoID 1 and 2, so the next insert gets
                // 3.
                ra.DoCommand("create table OrmRent(AutoID int identity(1,1) not null primary key, MemberID nvarchar(20) not null references OrmMember(ID), Returned bit not null)");
                ra.DoCommand("create table OrmNote(ID int not null primary key, Text nvarchar(20) null, Stars int not null)");
                ra.DoCommand("insert into OrmMember(ID, Name, Level) values('m1', 'Ann', 1)");
                ra.DoCommand("insert into OrmMember(ID, Name, Level) values('m2', 'Bob', 2)");
                ra.DoCommand("insert into OrmRent(MemberID, Returned) values('m1', 0)");
                ra.DoCommand("insert into OrmRent(MemberID, Returned) values('m1', 1)");
                ra.DoCommand("insert into OrmMemberArchive(ID, Name, Level) values('a1', 'Old', 9)");
                // m3 is inserted through the ORM so that the photo bytes exist for the blob test.
                scope.NewOrmAccesser<OrmMember>().Insert(new OrmMember { ID = "m3", Name = "Cid", Level = 2, Photo = new byte[] { 1, 2 } });
            }
        }

        private TransactionScopeFactory NewFactory(bool useEmit)
        {
            // OrmUseEmit and the logger are set before Initialize; the factory test shows that an
            // uninitialized factory has no mapping.
            TransactionScopeFactory f = new TransactionScopeFactory(Config());
            f.OrmUseEmit = useEmit;
            f.DBOperationLogger = this.logger;
            f.Initialize();
            return f;
        }

        private static DataConfiguration Config()
        {
            return new DataConfiguration(DataBaseType.SqlServer, "localhost", "sa", "", DbName, null);
        }

        private IOrmAccesser<T> Orm<T>()
        {
            // A new scope per call, never disposed, so each accesser works on its own.
            return this.factory.NewTransactionScope().NewOrmAccesser<T>();
        }

        /// <summary>
        /// Filters are keyed "&amp;1", "&amp;2" and so on in argument order; e.g. Tree("&amp;1 ||
        /// &amp;2", a, b) matches rows passing a or b.
        /// </summary>
        private static IFilterTree Tree(string expression, params Filter[] filters)
        {
            IDictionary<string, Filter> mapping = new Dictionary<string, Filter>();
            for (int i = 0; i < filters.Length; i++)
            {
                mapping.Add("&" + (i + 1), filters[i]);
            }
            return new AgileFilterTree(expression, mapping);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Insert_WritesIdentityBack_InBothMappings(bool useEmit)
        {
            using (TransactionScope scope = this.NewFactory(useEmit).NewTransactionScope())
            {
                OrmRent rent = new OrmRent { MemberID = "m2", Returned = true };
                scope.NewOrmAccesser<OrmRent>().Insert(rent);
                // The seed rents took 1 and 2, and each theory case starts from a rebuilt
                // database, so both mappings must write back 3.
                Assert.Equal(3, rent.AutoID);
                Assert.True(scope.NewOrmAccesser<OrmRent>().GetOne(new Filter("AutoID", 3)).Returned);
            }
        }

        [Fact]
        public void BatchInsert_InsertsEveryEntity()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            oa.BatchInsert(new List<OrmMember> { new OrmMember { ID = "b1", Name = "x", Level = 5 }, new OrmMember { ID = "b2", Level = 5, Photo = new byte[] { 7 } } });
            Assert.Equal(2, oa.GetMuch(new Filter("Level", 5)).Count);
            // b2 never set Name, so the stored value and the read-back property are null.
            Assert.Null(oa.GetOne(new Filter("ID", "b2")).Name);
        }

        [Fact]
        public void Update_ByEntity_ByColumnItems_ByTree()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            OrmMember m1 = oa.GetOne(new Filter("ID", "m1"));
            m1.Name = "Amy";
            oa.Update(m1);
            oa.Update(new ColumnItem("Level", 7), new Filter("ID", "m2"));
            // The tree matches m2 and m3, which both become Name Z and Level 8, while m1 was
            // renamed through the entity.
            oa.Update(new List<ColumnItem> { new ColumnItem("Name", "Z"), new ColumnItem("Level", 8) }, Tree("&1 || &2", new Filter("ID", "m2"), new Filter("ID", "m3")));
            Assert.Equal("Amy", oa.GetOne(new Filter("ID", "m1")).Name);
            Assert.Equal(2, oa.GetMuch(new Filter("Name", "Z"), new Filter("Level", 8)).Count);
        }

        [Fact]
        public void Delete_ByFilters_ByTree_ByEntity()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            oa.Insert(new OrmMember { ID = "d1" });
            oa.Delete(new Filter("ID", "m2"));
            // Removes m3, the only row with Level 2 and Name Cid, since m2 is already gone;
            // deleting by entity matches on ID alone.
            oa.Delete(Tree("&1 && &2", new Filter("Level", 2), new Filter("Name", "Cid")));
            oa.Delete(new OrmMember { ID = "d1" });
            Assert.Equal(new[] { "m1" }, new List<string>(oa.GetDistinctList<string>("ID")).ToArray());
        }

        [Fact]
        public void Queries_FiltersTreesDataSetMaxAndExistence()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            Assert.Equal(3, oa.GetAll().Count);
            Assert.Equal(2, oa.GetMuch(new Filter("Level", 1, ComparisonOperators.Greater)).Count);
            // m3 matches the bracket (Level 2 and Name like C%) and m1 matches ID, giving 2.
            Assert.Equal(2, oa.GetMuch(Tree("(&1 && &2) || &3", new Filter("Level", 2), new Filter("Name", "C%", ComparisonOperators.Like), new Filter("ID", "m1"))).Count);
            Assert.Null(oa.GetOne(new Filter("ID", "none")));
            // Only the Name column is selected, for the two Level-2 members m2 and m3.
            DataSet ds = oa.GetDataSet(Tree("&1", new Filter("Level", 2)), "Name");
            Assert.Equal(1, ds.Tables[0].Columns.Count);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            // ID not m1 leaves m2 and m3, both have Level at most 2, and Name not like B% drops
            // Bob, so one row remains.
            Assert.Single(oa.GetDataSet(new Filter("ID", "m1", ComparisonOperators.NotEqual), new Filter("Level", 2, ComparisonOperators.NotGreaterThan), new Filter("Name", "B%", ComparisonOperators.NotLike)).Tables[0].Rows);
            // IDs compare as strings, so the maximum is "m3", and with ID < "m3" it is "m2".
            Assert.Equal("m3", oa.GetMaxField("ID"));
            Assert.Equal("m2", oa.GetMaxField("ID", new Filter("ID", "m3", ComparisonOperators.Less)));
            // GetMaxField returns an object, so the Level value is converted before comparing.
            Assert.Equal(1, Convert.ToInt32(oa.GetMaxField("Level", Tree("&1", new Filter("ID", "m1")))));
            Assert.True(oa.IsEntityExistInDB(new OrmMember { ID = "m2" }));
            Assert.False(oa.IsEntityExistInDB(new OrmMember { ID = "m9" }));
        }

        [Fact]
        public void ElevenFilters_KeepTheirOwnParameters()
        {
            // "&1" is part of "&10" and "&11": the filters' keys must not be mixed up.
            Filter[] filters = new Filter[11];
            // The ten Level > 0 filters match everyone, so only the eleventh, ID m2, narrows the
            // result to Bob.
            for (int i = 0; i < 10; i++)
            {
                filters[i] = new Filter("Level", 0, ComparisonOperators.Greater);
            }
            filters[10] = new Filter("ID", "m2");
            Assert.Equal("Bob", this.Orm<OrmMember>().GetOne(filters).Name);
        }

        [Fact]
        public void GetMuchWithoutBlob_ThenLoadBlob()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            // The blob column is left out of the select, and LoadBlob fetches it afterwards for
            // that entity.
            OrmMember m3 = oa.GetMuchWithoutBlob(Tree("&1", new Filter("ID", "m3")))[0];
            Assert.Equal("Cid", m3.Name);
            Assert.Null(m3.Photo);
            oa.LoadBlob(m3);
            Assert.Equal(new byte[] { 1, 2 }, m3.Photo);
            // m1 has no photo: the null stays null.
            OrmMember m1 = oa.GetMuchWithoutBlob(Tree("&1", new Filter("ID", "m1")))[0];
            oa.LoadBlob(m1);
            Assert.Null(m1.Photo);
        }

        [Fact]
        public void EmittedMapping_GivesAnEmptyNullableAsDBNull()
        {
            DataSchema schema = new DataSchema();
            schema.AddColumnSchema(new ColumnSchema("Points", typeof(int)));
            // The emitter takes "@" as the parameter prefix, and FillParameterValue writes each
            // property into the parameter of that name.
            IORMapping<OrmScore> mapping = (IORMapping<OrmScore>)Activator.CreateInstance(new ORMappingEmitter("@").CreateORMappingType(typeof(OrmScore), schema));
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
            // Starts at 1 so that overwriting it with DBNull can be seen.
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Points", 1));
            mapping.FillParameterValue(command, new OrmScore());
            Assert.Equal(DBNull.Value, command.Parameters["@Points"].Value);
        }

        [Fact]
        public void Aggregates_DistinctList_Page_AndInList()
        {
            IOrmAccesser<OrmMember> oa = this.Orm<OrmMember>();
            Assert.Equal(2, oa.GetAggregateValue<int>(AggregateQueryType.Max, "Level"));
            Assert.Equal(2, oa.GetAggregateValue<int>(AggregateQueryType.Count, null, new Filter("Level", 2)));
            // Max over no matching rows comes back as 0 instead of failing.
            Assert.Equal(0, oa.GetAggregateValue<int>(AggregateQueryType.Max, "Level", new Filter("ID", "none")));
            List<int> levels = new List<int>(oa.GetDistinctList<int>("Level"));
            levels.Sort();
            Assert.Equal(new[] { 1, 2 }, levels.ToArray());
            int total;
            // Page size 2, page index 0, ordered by ID; false gives descending order here (m3,
            // m2), and total counts all 3 matches.
            OrmMember[] page = oa.GetPage(2, 0, "ID", false, out total, new Filter("Level", 0, ComparisonOperators.NotLessThan));
            Assert.Equal(3, total);
            Assert.Equal(new[] { "m3", "m2" }, new[] { page[0].ID, page[1].ID });
            Assert.Equal("m1", oa.GetPage(2, 1, "ID", false, out total)[0].ID);
            // m9 does not exist and m3 fails Level 1, so only m1 passes both filters.
            IList<OrmMember> some = oa.GetMuch(new Filter("ID", new List<string> { "m1", "m3", "m9" }, ComparisonOperators.In), new Filter("Level", 1));
            Assert.Equal("m1", some[0].ID);
            Assert.Single(some);
        }

        [Fact]
        public void Query_AtAnotherIsolationLevel_SetsItInTheCommand()
        {
            IOrmAccesser<OrmRent> oa = this.factory.NewTransactionScope().NewOrmAccesser<OrmRent>(IsolationLevel.ReadUncommitted);
            Assert.Equal(2, oa.GetMuch(new Filter("MemberID", "m1")).Count);
            // The isolation level is sent as a prefix on the same command text, which is the last
            // logged action.
            Assert.StartsWith("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;select ", this.logger.Actions[this.logger.Actions.Count - 1]);
        }

        [Fact]
        public void SmartEntity_CheckedWrittenByDirtyColumnsAndCleaned()
        {
            IOrmAccesser<OrmNote> oa = this.Orm<OrmNote>();
            Assert.Throws<Exception>(() => oa.Insert(new OrmNote { ID = 1 }));
            Assert.Null(oa.GetOne(new Filter("ID", 1)));
            OrmNote note = new OrmNote { ID = 1, Text = "a", Stars = 3 };
            oa.Insert(note);
            Assert.Empty(note.DirtyColumnList);
            // A separate accesser sets Stars to 5, and since only Text is dirty on note, its
            // update must leave Stars at 5.
            this.Orm<OrmNote>().Update(new ColumnItem("Stars", 5), new Filter("ID", 1));
            note.Text = "b";
            // Only Text is dirty here, so this update writes Text alone.
            oa.Update(note);
            OrmNote read = oa.GetOne(new Filter("ID", 1));
            Assert.Equal("b", read.Text);
            Assert.Equal(5, read.Stars);
            Assert.Empty(note.DirtyColumnList);
            // A clean entity sends nothing.
            int sent = this.logger.Actions.Count;
            oa.Update(note);
            // No new action may be logged for the update of a clean entity.
            Assert.Equal(sent, this.logger.Actions.Count);
        }

        [Fact]
        public void SourceTableName_GivesTheTable()
        {
            IDataAccesser accesser = DataAccesserFactory.CreateDataAccesser(Config(), true);
            // The last argument overrides the table name taken from the type, so OrmMember reads
            // from the archive table.
            IOrmAccesser<OrmMember> oa = accesser.GetOrmAccesser<OrmMember>(null, IsolationLevel.ReadCommitted, "OrmMemberArchive");
            Assert.Equal("Old", oa.GetAll()[0].Name);
        }

        [Fact]
        public void Relations_FollowTheForeignKeys()
        {
            // Rent 1 belongs to m1, so GetParent and GetForeigner on MemberID both reach Ann.
            OrmRent rent = this.Orm<OrmRent>().GetOne(new Filter("AutoID", 1));
            Assert.Equal("Ann", this.Orm<OrmRent>().GetParent<OrmMember>(rent).Name);
            Assert.Equal("Ann", this.Orm<OrmRent>().GetForeigner<OrmMember>(rent, "MemberID").Name);
            OrmMember m1 = new OrmMember { ID = "m1" };
            Assert.Equal(2, this.Orm<OrmMember>().GetChildList<OrmRent>(m1).Count);
            Assert.Equal(2, this.Orm<OrmMember>().GetChildDataSet<OrmRent>(m1).Tables[0].Rows.Count);
            // m2 has no rents, so the child list is empty, not null.
            Assert.Empty(this.Orm<OrmMember>().GetChildList<OrmRent>(new OrmMember { ID = "m2" }));
        }

        [Fact]
        public void EntityRelationLoader_LoadsParentsChildrenFamilyOffspring()
        {
            IEntityRelationLoader loader = DataAccesserFactory.CreateDataAccesser(Config(), true).GetEntityRelationLoader(null);
            OrmRent rent = new OrmRent { MemberID = "m1" };
            // Only MemberID is set; LoadParents fills OrmMember from it.
            loader.LoadParents(rent);
            Assert.Equal("Ann", rent.OrmMember.Name);
            OrmMember m1 = new OrmMember { ID = "m1" };
            loader.LoadChildren(m1);
            Assert.Equal(2, m1.Rents.Count);
            // The insert is visible to the loader of the same scope; the scope is never committed,
            // so the rent is not kept.
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                IEntityRelationLoader scoped = scope.NewEntityRelationLoader();
                scope.NewOrmAccesser<OrmRent>().Insert(new OrmRent { MemberID = "m2" });
                OrmMember m2 = new OrmMember { ID = "m2" };
                // Fills m2.Rents with the rent inserted in this scope; LoadFamily then loads that
                // rent's parent again.
                scoped.LoadOffspring(m2);
                Assert.Single(m2.Rents);
                rent = m2.Rents[0];
                scoped.LoadFamily(rent);
                Assert.Equal("Bob", rent.OrmMember.Name);
            }
        }

        [Fact]
        public void Mappings_EmittedAndReflection()
        {
            IDataSchemaAccesser schemaAccesser = this.factory.NewTransactionScope().NewDataSchemaAccesser();
            OrmRent rent = new OrmRent();
            // Both mappings write the identity value into AutoID, the first through the schema
            // accesser and the second through the named identity column.
            new DataRabbit.ORM.Mapping.ReflectionORMapping<OrmRent>(schemaAccesser).SetIdentity(rent, 4);
            Assert.Equal(4, rent.AutoID);
            new ReflectionORMappingContainer().GetORMapping<OrmRent>("AutoID", true).SetIdentity(rent, 5);
            Assert.Equal(5, rent.AutoID);
        }

        [Fact]
        public void DataSchemaHelper_VerifiesDistillsAndCreatesTables()
        {
            DataTable table = this.Orm<OrmMember>().GetDataSet(new Filter("ID", "m1")).Tables[0];
            // The distilled OrmMember schema fits a table read from OrmMember, and OrmNote's
            // schema does not.
            Assert.True(DataSchemaHelper.VerifyDataSchema(DataSchemaHelper.DistillSchema(typeof(OrmMember)), table));
            Assert.False(DataSchemaHelper.VerifyDataSchema(DataSchemaHelper.DistillSchema(typeof(OrmNote)), table));
            string msg;
            Assert.True(DataSchemaHelper.VerifyDataSchema(table, typeof(OrmMember), out msg));
            Assert.False(DataSchemaHelper.VerifyDataSchema(table, typeof(OrmRent), out msg));
            // Naming AutoID with true makes it the auto-increased column and the only primary key.
            DataSchema schema = DataSchemaHelper.DistillSchema(typeof(OrmRent), "AutoID", true);
            Assert.Equal("AutoID", schema.AutoIncreasedColumn);
            Assert.Equal(new[] { "AutoID" }, new List<string>(schema.PKeyList).ToArray());
            IDataSchemaAccesser schemaAccesser = this.factory.NewTransactionScope().NewDataSchemaAccesser();
            DataSchemaHelper.CreateTableFormEntitys(schemaAccesser, typeof(OrmCreated), typeof(OrmNote));
            Assert.True(schemaAccesser.IsTableExist("OrmCreated"));
            // Dropped so that the assembly path has to create it again.
            schemaAccesser.DropTable("OrmCreated");
            DataSchemaHelper.CreateTableFormAssembly(schemaAccesser, typeof(OrmCreated).Assembly);
            Assert.True(schemaAccesser.IsTableExist("OrmCreated"));
        }

        [Fact]
        public void TransactionScope_CommitRollbackDisposeAndSharedTransaction()
        {
            // Rollback on a plain scope does not undo note 1, which is still there at the end.
            using (TransactionScope plain = this.factory.NewTransactionScope())
            {
                plain.NewOrmAccesser<OrmNote>().Insert(new OrmNote { ID = 1, Text = "kept" });
                plain.Rollback();
            }
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                scope.NewOrmAccesser<OrmNote>().Insert(new OrmNote { ID = 2, Text = "committed" });
                Assert.Equal(1, scope.NewRelationAccesser().DoQuery("select * from OrmNote where ID = 2").Tables[0].Rows.Count);
                scope.Commit();
                // Rollback after Commit leaves note 2 in place.
                scope.Rollback();
            }
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                scope.NewOrmAccesser<OrmNote>().Insert(new OrmNote { ID = 3, Text = "rolled back" });
                scope.Rollback();
            }
            // Disposing without Commit drops note 4, the same as the explicit rollback of note 3.
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                scope.NewOrmAccesser<OrmNote>().Insert(new OrmNote { ID = 4, Text = "disposed" });
            }
            List<int> ids = new List<int>(this.Orm<OrmNote>().GetDistinctList<int>("ID"));
            ids.Sort();
            Assert.Equal(new[] { 1, 2 }, ids.ToArray());
        }

        [Fact]
        public void TransactionScope_HandsTouchedTablesToLogger()
        {
            // Cleared so that only the scopes of this test are counted.
            this.logger.Orders.Clear();
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                scope.NewOrmAccesser<OrmMember>().GetAll();
                scope.NewOrmAccesser<OrmRent>().GetAll();
                scope.NewOrmAccesser<OrmMember>().GetAll();
                scope.Commit();
            }
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                scope.NewOrmAccesser<OrmNote>().GetAll();
            }
            // One entry per committed scope, listing each table once in first-touch order joined
            // by commas; the uncommitted scope adds nothing.
            Assert.Equal(new[] { "OrmMember,OrmRent" }, this.logger.Orders.ToArray());
        }

        [Fact]
        public void Factories_MappingsConnectionAndEquality()
        {
            DataConfiguration config = Config();
            TransactionScopeFactory f = new TransactionScopeFactory(config);
            f.Initialize();
            Assert.True(f.Connectionable);
            // Without Initialize a factory has no ORM mapping for the type.
            Assert.Null(new TransactionScopeFactory(config).GetORMapping<OrmNote>());
            // The two factories differ in OrmUseEmit and logger yet compare equal. f keeps the
            // config object itself, so renaming the database afterwards makes it unequal.
            Assert.True(f.Equals(this.factory));
            config.DataBaseName = "Other";
            Assert.False(f.Equals(this.factory));

            // This factory is used without an Initialize call, and its pager and scope still see
            // the three seed members.
            AppFactory appFactory = new AppFactory(Config());
            Assert.Equal(3, appFactory.GetPagerManager(new PagerParameters("OrmMember", "ID", null, null, null, 2, 0, true)).ItemCount);
            using (TransactionScope scope = appFactory.NewTransactionScope(true))
            {
                Assert.Equal(3, scope.NewOrmAccesser<OrmMember>().GetAll().Count);
            }
        }

        [Fact]
        public void GenericBems_AndSmartBem()
        {
            using (TransactionScope scope = this.factory.NewTransactionScope(true))
            {
                // The unqualified GenericBEM and the one in DataRabbit.Application both work on
                // the scope passed in, so all writes share its transaction.
                GenericBEM<OrmNote> bem = new GenericBEM<OrmNote>(scope);
                bem.Insert(new OrmNote { ID = 1, Text = "a" });
                OrmNote note = bem.GetAll()[0];
                note.Text = "b";
                bem.Update(note);
                DataRabbit.Application.GenericBEM<OrmMember> appBem = new DataRabbit.Application.GenericBEM<OrmMember>(scope);
                OrmMember g1 = new OrmMember { ID = "g1" };
                appBem.BatchInsert(new List<OrmMember> { g1 });
                appBem.Insert(new OrmMember { ID = "g2" });
                // Three seed members plus g1 and g2.
                Assert.Equal(5, appBem.GetAll().Count);
                g1.Name = "G";
                appBem.Update(g1);
                appBem.Delete(new OrmMember { ID = "g2" });
                DataRabbit.Application.SmartBEM<OrmMember> smart = new DataRabbit.Application.SmartBEM<OrmMember>(scope);
                // g2 has been deleted, leaving 4.
                Assert.Equal(4, smart.GetAggregateValue<int>(AggregateQueryType.Count, null));
                Assert.Equal("G", smart.GetOne(new Filter("ID", "g1")).Name);
                Assert.Equal(2, smart.GetChildList<OrmRent>(smart.GetOne(new Filter("ID", "m1"))).Count);
                scope.Commit();
            }
            // Visible from a new scope because the BEM scope was committed.
            Assert.Equal("b", this.Orm<OrmNote>().GetAll()[0].Text);
        }
    }
}
