using System.Collections.Generic;
using DRTest.BLInterface;
using DRTest.BEM;
using DataRabbit.DBAccessing.Application;
using DRTest.Entity;
using ESBasic;
namespace DRTest.BL
{
    /// <summary>
    /// 图书的业务逻辑层
    /// </summary>
    public class BookBL:IBookBL
    {
        /// <summary>
        /// Null until the factory arrives through the constructor or the setter; every public
        /// method dereferences it, so an instance built with the parameterless constructor fails
        /// until the setter runs.
        /// </summary>
        private TransactionScopeFactory transactionScopeFactory;
        /// <summary>
        /// 最常规的构造函数
        /// </summary>
        public BookBL()
        {
        }

        /// <summary>
        /// 构造函数：通过IOC工具将事务企业工厂注入
        /// </summary>
        public BookBL(TransactionScopeFactory factory)
        {
            this.transactionScopeFactory = factory;
        }

        /// <summary>
        /// 供IOC工具注入transactionScopeFactory用
        /// </summary>
        public TransactionScopeFactory TransactionScopeFactory
        {
            // Write-only so an IOC container can inject the factory after parameterless
            // construction.
            set
            {
                this.transactionScopeFactory = value;
            }
        }

        /// <summary>
        /// 获取图书列表
        /// </summary>
        public IList<Book> GetBookList()
        {
            IList<Book> result = null;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                BookBEM bem = new BookBEM(ts);
                result = bem.GetBookList();
                // Read-only, but committed anyway so the scope is closed normally instead of being
                // disposed without commit.
                ts.Commit();
            }
            return result;
        }


        /// <summary>
        /// 获取最贵的图书：如果存在多本价格最高的，则返回第一本
        /// </summary>
        public Book GetExpensiveBook()
        {
            Book result = null;

            // Unlike the other methods this scope opens a transaction, so the price lookup and the
            // book lookup run in one transaction.
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope(true))
            {
                BookBEM bem = new BookBEM(ts);
                decimal maxPrice = bem.GetExpensivePrice();
                // Looks the book up by the maximum price just read; when several books share that
                // price, the first is returned.
                result = bem.GetBook(maxPrice);
                ts.Commit();
            }
            return result;
        }

        /// <summary>
        /// 获取全部出版社列表
        /// </summary>
        public IList<string> GetPressList()
        {
            IList<string> result = null;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                BookBEM bem = new BookBEM(ts);
                result = bem.GetPressList();
                ts.Commit();
            }
            return result;
        }
    }
}
