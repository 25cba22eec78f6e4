namespace DataRabbit.Application
{
    using System.Collections.Generic;
    using DataRabbit.ORM;

    /// <summary>
    /// ORM业务实体管理类，（BEM：Business entity manager）
    /// 通过涉及BEM类，可以简化对表的相关操作,使得代码变得的简洁美观，易于阅读
    /// 可通过继承该类的方式来自定义BEM，若没有自定义BEM，则使用“GenericBEM”泛类来创建BEM。
    /// 内部对表的操作使用的是OrmAccesser。
    /// </summary>
    public class GenericBEM<TEntity>
    {
        private TransactionScope transactionScope;

        public GenericBEM(TransactionScope scope)
        {
            this.transactionScope = scope;
        }

        public void Insert(TEntity entity)
        {
            IOrmAccesser<TEntity> ormAccesser = this.transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Insert(entity);
        }

        public void BatchInsert(IList<TEntity> entityList)
        {
            IOrmAccesser<TEntity> ormAccesser = this.transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.BatchInsert(entityList);
        }

        public void Update(TEntity entity)
        {
            IOrmAccesser<TEntity> ormAccesser = this.transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Update(entity);
        }

        public void Delete(TEntity entity)
        {
            IOrmAccesser<TEntity> ormAccesser = this.transactionScope.NewOrmAccesser<TEntity>();
            ormAccesser.Delete(entity);
        }

        public IList<TEntity> GetAll()
        {
            IOrmAccesser<TEntity> ormAccesser = this.transactionScope.NewOrmAccesser<TEntity>();
            return ormAccesser.GetAll();
        }
    }
}
