using System;
using System.Collections.Generic;
using System.Linq;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.ORM;
using ESBasic;
using ESBasic.ObjectManagement.Cache;
using Xunit;
using Cache001 = DataRabbit.DBAccessing.Application.Cache;
using Cache003 = DataRabbit.Application.Cache;

namespace DataRabbit.Tests.Caches
{
    public class CacheItem : Cache001.ICachedEntity<int>, Cache003.ICachedEntity<int>, ISyncCachedEntity<int>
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

    public class KindOneCache001 : Cache001.EntityCache<int, CacheItem>
    {
        protected override IFilterTree CreateFilterTree() { return CacheTests.KindOne(); }
    }

    public class KindOneCache003 : Cache003.EntityCache<int, CacheItem>
    {
        protected override IFilterTree CreateFilterTree() { return CacheTests.KindOne(); }
    }

    /// <summary>Both sets of entity caches over one stand-in table: 001's on 002's factory, 003's on its own.</summary>
    public class CacheTests
    {
        private const string DbName = "CacheTests";
        private readonly DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, "127.0.0.1", "sa", "", DbName, null);
        private readonly TransactionScopeFactory factory;
        private readonly DataRabbit.Application.TransactionScopeFactory appFactory;

        public CacheTests()
        {
            StandInTestDatabase.Fresh(DbName);
            this.factory = new TransactionScopeFactory(this.config);
            this.factory.Initialize();
            this.appFactory = new DataRabbit.Application.TransactionScopeFactory(this.config);
            this.appFactory.Initialize();
            using (TransactionScope scope = this.factory.NewTransactionScope())
            {
                scope.NewRelationAccesser().DoCommand("create table CacheItem(ID int identity(1,1) not null primary key, Name nvarchar(20) not null, Kind int not null)");
            }
            this.AddRow("a", 1);
            this.AddRow("b", 2);
            this.AddRow("c", 1);
        }

        internal static IFilterTree KindOne()
        {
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
            return item.ID;
        }

        private static string Names(IEnumerable<CacheItem> items)
        {
            return string.Join(",", items.Select(e => e.Name).OrderBy(n => n));
        }

        [Fact]
        public void EntityCaches_LoadTableOrFilterTree_RefreshOnMiss_SurviveAFailingHandler()
        {
            Cache001.EntityCache<int, CacheItem> whole001 = new Cache001.EntityCache<int, CacheItem>();
            whole001.TransactionScopeFactory = this.factory;
            this.CheckEntityCache(whole001, whole001.GetEntity, whole001.GetEntityList, h => whole001.CacheRefreshed += h);
            Cache003.EntityCache<int, CacheItem> whole003 = new Cache003.EntityCache<int, CacheItem>();
            whole003.TransactionScopeFactory = this.appFactory;
            this.CheckEntityCache(whole003, whole003.GetEntity, whole003.GetEntityList, h => whole003.CacheRefreshed += h);

            KindOneCache001 kind001 = new KindOneCache001();
            kind001.TransactionScopeFactory = this.factory;
            kind001.Initialize();
            Assert.Equal("a,c", Names(kind001.GetEntityList()));
            KindOneCache003 kind003 = new KindOneCache003();
            kind003.TransactionScopeFactory = this.appFactory;
            kind003.Refresh();
            Assert.Equal("a,c", Names(kind003.GetEntityList()));
        }

        private void CheckEntityCache(ICache cache, Func<int, CacheItem> get, Func<IList<CacheItem>> list, Action<CbSimple> subscribe)
        {
            int raised = 0;
            subscribe(() => raised++);
            subscribe(() => { throw new InvalidOperationException(); });
            cache.Initialize();
            int count = list().Count;
            Assert.Equal(1, raised);

            int id = this.AddRow("new", 2);
            Assert.Equal("new", get(id).Name);
            Assert.Equal(count + 1, list().Count);
            Assert.Null(get(999));
            Assert.Equal(3, raised);
        }

        [Fact]
        public void SyncEntityCaches_WriteThroughAndHandOutClones()
        {
            Cache001.SyncEntityCache<int, CacheItem> sync001 = new Cache001.SyncEntityCache<int, CacheItem>();
            sync001.TransactionScopeFactory = this.factory;
            this.CheckSyncCache(sync001.Initialize, b => sync001.PKeyAutoIncreased = b, sync001.Insert, sync001.Update, sync001.Delete, sync001.GetEntityCopy);

            int id = this.AddRow("e", 2);
            sync001.Reload();
            Assert.Equal("e", sync001.GetEntityCopy(id).Name);
            IList<CacheItem> read = sync001.GetEntityList4Read();
            Assert.NotSame(read, sync001.GetEntityList4Read());
            Assert.Same(read[0], sync001.GetEntityList4Read()[0]);
            Assert.NotSame(read[0], sync001.GetEntityCopyList()[0]);
            Assert.Equal(Names(read), Names(sync001.GetEntityCopyList()));

            Cache003.SyncEntityCache<int, CacheItem> sync003 = new Cache003.SyncEntityCache<int, CacheItem>();
            sync003.TransactionScopeFactory = this.appFactory;
            this.CheckSyncCache(sync003.Initialize, b => sync003.PKeyAutoIncreased = b, sync003.Insert, sync003.Update, sync003.Delete, sync003.GetEntityCopy);
            IList<CacheItem> copy = sync003.GetEntityListCopy();
            Assert.NotSame(copy, sync003.GetEntityListCopy());
            Assert.Same(copy[0], sync003.GetEntityListCopy()[0]);
        }

        private void CheckSyncCache(Action initialize, Action<bool> autoIncreased, Action<CacheItem> insert, Action<CacheItem> update, Action<int> delete, Func<int, CacheItem> copy)
        {
            initialize();
            CacheItem one = copy(1);
            string name = one.Name;
            one.Name = name + "!";
            Assert.Equal(name, copy(1).Name);
            update(one);
            initialize();
            Assert.Equal(name + "!", copy(1).Name);
            Assert.Throws<Exception>(() => update(new CacheItem { ID = 999, Name = "x" }));

            // ID 1 is taken; with an auto-increased key the insert takes the generated ID instead.
            CacheItem added = new CacheItem { ID = 1, Name = "d", Kind = 2 };
            Assert.Throws<Exception>(() => insert(added));
            autoIncreased(true);
            insert(added);
            Assert.NotEqual(1, added.ID);
            Assert.Equal("d", copy(added.ID).Name);

            delete(added.ID);
            delete(999);
            initialize();
            Assert.Null(copy(added.ID));
            Assert.Equal(name + "!", copy(1).Name);
        }
    }
}
