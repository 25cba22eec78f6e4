/*
 * Reads book data through the ORM accessors of a TransactionScope that the caller supplies and
 * every method shares. Each call opens a fresh Book accessor from that scope instead of caching
 * one. Results can be chained: the maximum from GetExpensivePrice can be passed into GetBook to
 * fetch a book at that price.
 */
using System.Collections.Generic;

using DataRabbit;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.ORM;
using System.Data;

using DRTest.Entity;

namespace DRTest.BEM
{
    /// <summary>
    /// 书籍领域模型
    /// </summary>
    public class BookBEM
    {
        #region 构造函数
        private TransactionScope transactionScope;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="scope"></param>
        public BookBEM(TransactionScope scope)
        {
            this.transactionScope = scope;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public IList<Book> GetBookList()
        {
            // The full list is read with ReadUncommitted isolation, so it may include rows that
            // other open transactions have not committed yet; the other methods use the accessor's
            // default isolation.
            IOrmAccesser<Book> oa = this.transactionScope.NewOrmAccesser<Book>(IsolationLevel.ReadUncommitted);

            return oa.GetAll();
        }

        /// <summary>
        /// 获取书籍中最贵的价格
        /// </summary>
        /// <returns></returns>
        public decimal GetExpensivePrice()
        {
            IOrmAccesser<Book> oa = this.transactionScope.NewOrmAccesser<Book>();

            return oa.GetAggregateValue<decimal>(AggregateQueryType.Max, "Price");
        }

        /// <summary>
        /// 获取指定价格的书
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public Book GetBook(decimal price)
        {
            IOrmAccesser<Book> oa = this.transactionScope.NewOrmAccesser<Book>();

            // This is an exact match on Price, and only the single row that GetOne yields comes
            // back even when several books share that price.
            return oa.GetOne(new Filter("Price", price));
        }

        /// <summary>
        /// 获取所有的出版社
        /// </summary>
        /// <returns></returns>
        public IList<string> GetPressList()
        {
            IOrmAccesser<Book> oa = this.transactionScope.NewOrmAccesser<Book>();
            // Each distinct Press value appears once, so a publisher with many books is listed a
            // single time.
            return oa.GetDistinctList<string>("Press");
        }

        #endregion
    }
}
