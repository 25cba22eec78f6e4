/*
 * Builds one data accesser from a DataConfiguration and hands out TransactionScopes bound to it.
 * Either pass the configuration to the constructor, or set DataConfiguration and OrmUseEmit and
 * then call Initialize; until then scopes get a null accesser.
 */
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Mapping;
using DataRabbit.DBAccessing.Relation;

namespace DataRabbit.Application
{
    /// <summary>
    /// TransactionScope创建工厂实现类。
    /// </summary>
    public class TransactionScopeFactory
    {
        private IDataAccesser dataAccesser;

        private DataConfiguration dataConfiguration;
        public DataConfiguration DataConfiguration
        {
            get { return dataConfiguration; }
            set { dataConfiguration = value; }
        }

        /// <summary>
        /// Read only inside Initialize, so changing it afterwards has no effect until Initialize
        /// runs again.
        /// </summary>
        private bool ormUseEmit = true;
        /// <summary>
        /// if OrmUseEmit is true,DataRabbit will use emit to produce orm accessers.
        /// </summary>
        public bool OrmUseEmit
        {
            get { return ormUseEmit; }
            set { ormUseEmit = value; }
        }       

        /// <summary>
        /// 不初始化数据访问器，设置DataConfiguration后需调用Initialize方法。
        /// </summary>
        public TransactionScopeFactory()
        {

        }

        public TransactionScopeFactory(DataConfiguration config)
        {            
            this.dataConfiguration = config;
            Initialize();
        }

        /// <summary>
        /// Calling this again replaces the accesser, while scopes already handed out keep the old
        /// one.
        /// </summary>
        public void Initialize()
        {
            this.dataAccesser = DataAccesserFactory.CreateDataAccesser(this.dataConfiguration,this.ormUseEmit);            
        }
       
        /// <summary>
        /// Chains to the scope's two-argument form with false, so this scope has no transaction.
        /// </summary>
        public TransactionScope NewTransactionScope()
        {
            return new TransactionScope(dataAccesser);
        }

        public TransactionScope NewTransactionScope(bool enableTrans)
        {
            // Scopes made here get no logger, so their Dispose reports no tables.
            return new TransactionScope(dataAccesser, enableTrans);
        }

        public IPagerManager GetPagerManager(PagerParameters para)
        {
            return dataAccesser.GetPagerManager(para);
        }

        public IORMappingContainer GetORMappingContainer()
        {
            return dataAccesser.ORMappingContainer;
        }      
    }    
}
