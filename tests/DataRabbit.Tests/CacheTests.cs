/*
 * Loads a fresh CacheItem table with three rows and runs both families of entity caches through
 * shared check methods. The check methods take the cache's members as delegates, so one body of
 * asserts covers both families. The plain caches are checked for their first load, for their
 * refresh when a lookup misses, and for an event handler that throws; their subclasses are checked
 * for their filter tree. The sync caches are checked for handing out clones, writing through to
 * the table and reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.ORM;
using ESBasic;
using ESBasic.ObjectManagement.Cache;
using Xunit;
using DbCache = DataRabbit.DBAccessing.Application.Cache;
using AppCache = DataRabbit.Application.Cache;

namespace DataRabbit.Tests.Caches
{
    /// <summary>
    /// One entity class satisfies all three cache interfaces, so every cache in this file can hold
    /// it. Clone is a MemberwiseClone, which gives an independent copy here because every field is
    /// an int or an immutable string.
    /// </summary>
    public class CacheItem : DbCache.ICachedEntity<int>, AppCache.ICachedEntity<int>, ISyncCachedEntity<int>
    {
        private int id;
        public int ID { get { return this.id; } set { this.id = value; } }
        private string name;
        public string Name { get { return this.name; } set { this.name = value; } }
        private int kind;
        public int Kind { get { return this.kind; } set { this.kind = value; } }
        public int GetID() { return this.ID; }
        public object Clone() { return this.MemberwiseClone(); }
    }

    /// <summary>
    /// Overriding CreateFilterTree limits what the cache loads to the rows that the tree matches,
    /// which are the rows with Kind 1.
    /// </summary>
    public class KindOneDbCache : DbCache.EntityCache<int, CacheItem>
    {
        protected override IFilterTree CreateFilterTree() { return CacheTests.KindOne(); }
    }

    public class KindOneAppCache : AppCache.EntityCache<int, CacheItem>
    {
        protected override IFilterTree CreateFilterTree() { return CacheTests.KindOne(); }
    }

    /// <summary>Both sets of entity caches over one stand-in table: DBAccessing.Application.Cache's on its namespace's factory, Application.Cache's on its own.</summary>
    public class CacheTests
    {
        private const string DbName = "CacheTests";
        /// <summary>
        /// Both factories are built from this one configuration, so both reach the same database
        /// that the constructor recreates.
        /// </summary>
        private readonly DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, "127.0.0.1", "sa", "", DbName, null);
        private readonly TransactionScopeFactory factory;
        private readonly DataRabbit.Application.TransactionScopeFactory appFactory;

        public CacheTests()
        {
            // xUnit builds a new instance for each test, so every test starts from an empty
            // database and its own three rows.
            StandInTestDatabase.Fresh(DbName);
            this.factory = new TransactionScopeFactory(this.config);
            this.factory.Initialize();
            this.appFactory = new DataRabbit.Application.TransactionScopeFactory(this.config);
            this.appFactory.Initialize();
            using (TransactionScope scope = this.factory.NewTransactionScope())
            {
                // The identity starts at 1, so the rows added below get IDs 1 (a), 2 (b) and 3
                // (c). CheckSyncCache relies on ID 1 existing.
                scope.NewRelationAccesser().DoCommand("create table CacheItem(ID int identity(1,1) not null primary key, Name nvarchar(20) not null, Kind int not null)");
            }
            this.AddRow("a", 1);
            this.AddRow("b", 2);
            this.AddRow("c", 1);
        }

        internal static IFilterTree KindOne()
        {
            // A Filter with two arguments compares for equality (JoinTests shows one becoming
            // [C1]=@C11), so this tree selects Kind = 1.
            return new AgileFilterTree("&1", new Dictionary<string, Filter> { { "&1", new Filter("Kind", 1) } });
        }

        // Written behind the caches' backs; returns the generated ID.
        private int AddRow(string name, int kind)
        {
            CacheItem item = new CacheItem { Name = name, Kind = kind };
            using (TransactionScope scope = this.factory.NewTransactionScope())
            {
                scope.NewOrmAccesser<CacheItem>().Insert(item);
            }
            // The returned value is whatever Insert wrote back into item.ID, which is the
            // generated identity.
            return item.ID;
        }

        private static string Names(IEnumerable<CacheItem> items)
        {
            // The names are sorted before they are joined, so the result does not depend on the
            // cache's order; the kind-one rows give "a,c".
            return string.Join(",", items.Select(e => e.Name).OrderBy(n => n));
        }

        [Fact]
        public void EntityCaches_LoadTableOrFilterTree_RefreshOnMiss_SurviveAFailingHandler()
        {
            // No filter tree is set here, so the whole table is loaded. Each call to
            // CheckEntityCache adds a Kind 2 row, which the kind-one caches below must leave out.
            DbCache.EntityCache<int, CacheItem> wholeDb = new DbCache.EntityCache<int, CacheItem>();
            wholeDb.TransactionScopeFactory = this.factory;
            this.CheckEntityCache(wholeDb, wholeDb.GetEntity, wholeDb.GetEntityList, h => wholeDb.CacheRefreshed += h);
            AppCache.EntityCache<int, CacheItem> wholeApp = new AppCache.EntityCache<int, CacheItem>();
            wholeApp.TransactionScopeFactory = this.appFactory;
            this.CheckEntityCache(wholeApp, wholeApp.GetEntity, wholeApp.GetEntityList, h => wholeApp.CacheRefreshed += h);

            KindOneDbCache kindDb = new KindOneDbCache();
            kindDb.TransactionScopeFactory = this.factory;
            kindDb.Initialize();
            Assert.Equal("a,c", Names(kindDb.GetEntityList()));
            KindOneAppCache kindApp = new KindOneAppCache();
            kindApp.TransactionScopeFactory = this.appFactory;
            kindApp.Refresh();
            Assert.Equal("a,c", Names(kindApp.GetEntityList()));
        }

        private void CheckEntityCache(ICache cache, Func<int, CacheItem> get, Func<IList<CacheItem>> list, Action<CbSimple> subscribe)
        {
            // The counting handler is subscribed ahead of the throwing one. Trace: Initialize
            // raises the event once (1); the miss on the new ID refreshes (2); list() does not
            // refresh; the miss on 999 refreshes again (3).
            int raised = 0;
            subscribe(() => raised++);
            subscribe(() => { throw new InvalidOperationException(); });
            cache.Initialize();
            int count = list().Count;
            Assert.Equal(1, raised);

            int id = this.AddRow("new", 2);
            // The row was written outside the cache, so this lookup misses. The asserts show that
            // the miss reloads the table and then finds the row.
            Assert.Equal("new", get(id).Name);
            Assert.Equal(count + 1, list().Count);
            Assert.Null(get(999));
            Assert.Equal(3, raised);
        }

        [Fact]
        public void SyncEntityCaches_WriteThroughAndHandOutClones()
        {
            DbCache.SyncEntityCache<int, CacheItem> syncDb = new DbCache.SyncEntityCache<int, CacheItem>();
            syncDb.TransactionScopeFactory = this.factory;
            this.CheckSyncCache(syncDb.Initialize, b => syncDb.PKeyAutoIncreased = b, syncDb.Insert, syncDb.Update, syncDb.Delete, syncDb.GetEntityCopy);

            // The row is added outside the cache, and only the explicit Reload brings it in.
            int id = this.AddRow("e", 2);
            syncDb.Reload();
            Assert.Equal("e", syncDb.GetEntityCopy(id).Name);
            IList<CacheItem> read = syncDb.GetEntityList4Read();
            // Each call returns a new list, but the lists hold the same entity objects;
            // GetEntityCopyList holds clones with the same names.
            Assert.NotSame(read, syncDb.GetEntityList4Read());
            Assert.Same(read[0], syncDb.GetEntityList4Read()[0]);
            Assert.NotSame(read[0], syncDb.GetEntityCopyList()[0]);
            Assert.Equal(Names(read), Names(syncDb.GetEntityCopyList()));

            AppCache.SyncEntityCache<int, CacheItem> syncApp = new AppCache.SyncEntityCache<int, CacheItem>();
            syncApp.TransactionScopeFactory = this.appFactory;
            // This second run sees row 1 already renamed by the first run, for example "a!", which
            // becomes "a!!"; the asserts hold because the name is read back from the cache.
            this.CheckSyncCache(syncApp.Initialize, b => syncApp.PKeyAutoIncreased = b, syncApp.Insert, syncApp.Update, syncApp.Delete, syncApp.GetEntityCopy);
            // Despite its name, GetEntityListCopy gives a new list each call over the same entity
            // objects, as the Same assert shows.
            IList<CacheItem> copy = syncApp.GetEntityListCopy();
            Assert.NotSame(copy, syncApp.GetEntityListCopy());
            Assert.Same(copy[0], syncApp.GetEntityListCopy()[0]);
        }

        private void CheckSyncCache(Action initialize, Action<bool> autoIncreased, Action<CacheItem> insert, Action<CacheItem> update, Action<int> delete, Func<int, CacheItem> copy)
        {
            initialize();
            // copy returns a clone: renaming it leaves the cached entity unchanged until update
            // writes it. The reload that follows proves the change reached the table.
            CacheItem one = copy(1);
            string name = one.Name;
            one.Name = name + "!";
            Assert.Equal(name, copy(1).Name);
            update(one);
            initialize();
            Assert.Equal(name + "!", copy(1).Name);
            // Assert.Throws requires the exact type, so updating an ID that is not in the cache
            // must throw Exception itself and not a subclass.
            Assert.Throws<Exception>(() => update(new CacheItem { ID = 999, Name = "x" }));

            // ID 1 is taken; with an auto-increased key the insert takes the generated ID instead.
            CacheItem added = new CacheItem { ID = 1, Name = "d", Kind = 2 };
            Assert.Throws<Exception>(() => insert(added));
            autoIncreased(true);
            insert(added);
            Assert.NotEqual(1, added.ID);
            Assert.Equal("d", copy(added.ID).Name);

            delete(added.ID);
            // Deleting an ID that is not present does not throw. After the reload the deleted row
            // is gone and row 1 keeps its new name.
            delete(999);
            initialize();
            Assert.Null(copy(added.ID));
            Assert.Equal(name + "!", copy(1).Name);
        }
    }
}
