using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;

using ESBasic;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.Core
{
    /// <summary>
    /// This is the single entry point for every accessor. Each Get* that takes a transaction works
    /// inside it when one is given. Commit or rollback is left to the caller.
    /// </summary>
    public interface IDataAccesser
    {
        /// <summary>
        /// 获取实体对象的增删改查接口. 实体对象的一切动作均通过此接口操作.
        /// </summary>
        /// <typeparam name="TEntity">必须是继承自EntityBase</typeparam>
        /// <param name="trans">如果不为空,生成的OrmAccesser将位于事务内部. 外部通过trans.Commit(),trans.RolleBack()方法来提交,回滚事务.</param>
        IOrmAccesser<TEntity> GetOrmAccesser<TEntity>(IDbTransaction trans ,IsolationLevel isoLevel, string sourceTableName);


        /// <summary>
        /// 实体关系加载器. 通过IEntityRelationLoader使得EntityBase.EntityRelationLoader.GetXXX()的返回结果有意义.
        /// 该方法一般用于在对象移植过程中
        /// </summary>
        IEntityRelationLoader GetEntityRelationLoader(IDbTransaction trans);

        /// <summary>
        /// 获取表间关系的 增删改查 接口. 请尽量不要使用.
        /// 替代方案:  GetEntityRelationLoader().GetXXX,  GetEntityRelationLoader().SetXXX
        /// </summary>
        /// <param name="trans">如果不为空,生成的RelationAccesser将位于事务内部. 外部通过trans.Commit(),trans.RolleBack()方法來提交,回滚事务.</param>
        IRelationAccesser GetRelationAccesser(IDbTransaction trans);

        /// <summary>
        /// 获取存储过程的执行接口
        /// </summary>
        /// <param name="trans">如果不为空,生成的SPAccesser将位于事务内部. 外部通过trans.Commit(),trans.RolleBack()方法來提交,回滚事务.</param>
        ISPAccesser GetSPAccesser(IDbTransaction trans);

        /// <summary>
        /// 获取表的 增删改查 接口
        /// </summary>
        /// <param name="trans">如果不为空,生成的TableAccesser将位于事务内部. 外部通过trans.Commit(),trans.RolleBack()方法來提交,回滚事务.</param>
        ITableAccesser GetTableAccesser(string table, IDbTransaction trans);

        /// <summary>
        /// 获取表的 增删改查 接口
        /// </summary>
        /// <param name="trans">如果不为空,生成的TableAccesser将位于事务内部. 外部通过trans.Commit(),trans.RolleBack()方法來提交,回滚事务.</param>
        ITableAccesser GetTableAccesser(Type entityType, IDbTransaction trans);

        /// <summary>
        /// 获取数据库结构访问器，该接口并无必要暴露给外部。.
        /// </summary>
        IDataSchemaAccesser GetDataSchemaAccesser(IDbTransaction trans);

        /// <summary>
        /// Unlike the other accessors, the pager is not given a transaction.
        /// </summary>
        IPagerManager GetPagerManager(PagerParameters paras);

        DataBaseType DataBaseType
        {
            get;
        }

        /// <summary>
        /// This factory is what filter trees receive in GetBooleanExpression to build the
        /// database-specific SQL fragments.
        /// </summary>
        IDataElementFactory DataElementFactory
        {
            get;
        }

        /// <summary>
        /// 用 connectionString 直接创建的DataAccesser为 true. 反之为false.
        /// </summary>
        bool Connectionable { get;}

        /// <summary>
        /// 实体与映射基类 ORMappingContainer的容器
        /// </summary>
        IORMappingContainer ORMappingContainer
        {
            // The ORM mappings used by the ORM accessors are kept in this container.
            get;
        }
    }
}
