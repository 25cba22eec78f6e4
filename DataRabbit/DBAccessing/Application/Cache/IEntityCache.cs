using System.Collections.Generic;
using DataRabbit.DBAccessing.ORM;
using ESBasic;
using ESBasic.ObjectManagement.Cache;

namespace DataRabbit.DBAccessing.Application.Cache
{
    /// <summary>
    /// 应用程序中的缓存实体对象的缓存容器。
    /// </summary>
    public interface IEntityCache<TPKey,TEntity>: ICache where TEntity:class, ICachedEntity<TPKey>
	{
        /// <summary>
        /// Must be set before Initialize, because each refresh opens its scope from this factory.
        /// </summary>
        TransactionScopeFactory TransactionScopeFactory
        {
            set;
        }

        /// <summary>
        /// 按照 ID 返回实体对象。
        /// </summary>
        /// <param name="entityID">实体 ID。</param>
        /// <returns>与指定的 ID 关联的实体对象。</returns>
        TEntity GetEntity(TPKey entityID);

        /// <summary>
        /// 返回所有的实体对象
        /// </summary>
        /// <returns></returns>
        IList<TEntity> GetEntityList();
	}


    /// <summary>
    /// GetEntityCopy and GetEntityCopyList return clones, while GetEntityList4Read returns the
    /// cached instances themselves.
    /// </summary>
    public interface ISyncEntityCache<TPKey, TEntity>where TEntity:class, ISyncCachedEntity<TPKey>
    {
        /// <summary>
        /// 实体对应于数据库表的主键列的名称。默认为“ID”。
        /// </summary>
        string PKeyName
        {
            // Also used as the column name in the delete filter.
            set;
        }

        /// <summary>
        /// 主键是否自增。若为自增，插入时不检查主键冲突。
        /// </summary>
        bool PKeyAutoIncreased
        {
            set;
        }

        TransactionScopeFactory TransactionScopeFactory
        {
            set;
        }


        /// <summary>
        /// 初始化载入数据
        /// </summary>
        void Initialize();

        /// <summary>
        /// 载入/刷新数据
        /// </summary>
        void Reload();

        /// <summary>
        /// 缓存插入动作同时影响数据库
        /// </summary>
        /// <param name="entity">对象</param>
        void Insert(TEntity entity);

        /// <summary>
        /// 缓存更新实体动作同时影响数据库
        /// </summary>
        /// <param name="entity">对象</param>
        void Update(TEntity entity);

        /// <summary>
        /// 缓存删除动作同时影响数据库
        /// </summary>
        /// <param name="id">实体编码</param>
        void Delete(TPKey id);


        /// <summary>
        /// 缓存返回实体对象的副本用于只读操作
       /// </summary>
       /// <param name="entityID">实体编码</param>
       /// <returns>实体对象副本</returns>
        TEntity GetEntityCopy(TPKey entityID);

        /// 缓存返回所有的实体对象的拷贝， 仅用于数据结果展现使用。
        /// <summary>
        /// 缓存返回所有实体对象拷贝
        /// </summary>
        /// <returns>所有拷贝对象列表</returns>
        IList<TEntity> GetEntityCopyList();

        /// <summary>
        /// The list is new but its entities are cached; changing them alters the cache without
        /// touching the database.
        /// </summary>
        IList<TEntity> GetEntityList4Read();
    }
}
