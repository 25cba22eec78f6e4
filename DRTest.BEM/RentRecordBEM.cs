/*
 * Records book rentals and queries them by member, day, return status and page, all through ORM
 * accessors taken fresh from one caller-supplied TransactionScope. Day-based queries turn a Date
 * into a half-open range that runs from date.ToDateTime() up to the next day's value, so a row
 * stamped exactly at the later bound falls into the next day. Deletion removes only returned
 * records that are older than a rolling cutoff.
 */
using System;
using System.Collections.Generic;

using DataRabbit;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.ORM;
using System.Data;

using DRTest.Entity;
using ESBasic;


namespace DRTest.BEM
{
    /// <summary>
    /// 出借记录领域模型
    /// </summary>
    public class RentRecordBEM
    {
        #region 构造函数
        private TransactionScope transactionScope;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="scope"></param>
        public RentRecordBEM(TransactionScope scope)
        {
            this.transactionScope = scope;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 增加出借记录
        /// </summary>
        /// <param name="rentRecord"></param>
        public void Insert(RentRecord rentRecord)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();
            oa.Insert(rentRecord);
        }

        /// <summary>
        /// 获取某个会员当天的借书次数
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public int GetRentCount(string memberID, Date date)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>(IsolationLevel.ReadUncommitted);
            // Count needs no column, which is why null is passed. The two RentTime filters keep
            // RentTime at or after the day's value and before the next day's. ReadUncommitted lets
            // the count include rentals that other transactions have not committed yet.
            return oa.GetAggregateValue<int>(AggregateQueryType.Count, null, new Filter("MemberID", memberID), new Filter("RentTime", date.ToDateTime(), ComparisonOperators.NotLessThan), new Filter("RentTime", date.AddDays(1).ToDateTime(), ComparisonOperators.Less));
        }
		
        /// <summary>
        /// 获取某个会员的出借记录列表
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="returned">是否已经归还</param>
        /// <returns></returns>
        public IList<RentRecord> GetRentRecordList(string memberID, bool returned)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();

            // Both filters apply, so passing false lists only this member's records that are still
            // marked as not returned.
            return oa.GetMuch(new Filter("MemberID", memberID), new Filter("Returned", returned));
        }

        /// <summary>
        /// 获取某天的出借记录列表
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public IList<RentRecord> GetRentRecordList(Date date)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();

            return oa.GetMuch(new Filter("RentTime", date.ToDateTime(), ComparisonOperators.NotLessThan), new Filter("RentTime", date.AddDays(1).ToDateTime(), ComparisonOperators.Less));
        }

        /// <summary>
        /// 获取今天借书的会员ID
        /// </summary>
        /// <returns></returns>
        public IList<string> GetMemberIDListWhoRentBookToday()
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();

            DateTime now = DateTime.Now;
            // Rebuilding the value from year, month and day drops the time of day, which gives
            // local midnight. Because there is only a lower bound, any RentTime from then on
            // counts, and each member ID appears once.
            DateTime today = new DateTime(now.Year, now.Month, now.Day);
            return oa.GetDistinctList<string>("MemberID", new Filter("RentTime", today, ComparisonOperators.NotLessThan));
        }

        /// <summary>
        /// 按页获取出借记录列表
        /// </summary>
        /// <param name="returned">是否已经归还</param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public RentRecord[] GetPage(bool returned, int pageSize, int pageIndex)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();

            int totalCount;
            // The total matching row count is filled in but discarded, so callers get only this
            // page's records, filtered by return status and ordered on AutoID.
            return oa.GetPage(pageSize, pageIndex, "AutoID", false, out totalCount, new Filter("Returned", returned));
        }

        /// <summary>
        /// 删除已经归还的出借记录
        /// </summary>
        /// <param name="daysAgo"></param>
        public void DeleteReturnedRecord(int daysAgo)
        {
            IOrmAccesser<RentRecord> oa = this.transactionScope.NewOrmAccesser<RentRecord>();
            // The cutoff keeps the current time of day. With daysAgo 7 it is exactly seven days
            // before now, so a returned record rented seven days ago but earlier in the day is
            // deleted, while one rented later that day stays. A daysAgo of zero uses now itself.
            DateTime theDateTime = DateTime.Now.AddDays(-daysAgo);

            oa.Delete(new Filter("Returned", true), new Filter("RentTime", theDateTime, ComparisonOperators.Less));
        }
        #endregion
    }
}
