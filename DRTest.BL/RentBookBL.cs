/*
 * Applies the renting rules and serves rent-record and member queries, each method opening a scope
 * from the injected TransactionScopeFactory, building the needed BEM objects on it, and committing
 * before returning. RentBook reads the member, counts that member's rents for today and inserts a
 * record only when the member is enabled and below the daily limit, all within one scope. The
 * factory must be set by constructor or setter before any call, since the parameterless
 * constructor leaves it null.
 */
using System;
using System.Collections.Generic;
using DRTest.BLInterface;
using DataRabbit.DBAccessing.Application;
using DRTest.BEM;
using DRTest.Entity;
using ESBasic;

namespace DRTest.BL
{
    public class RentBookBL:IRentBookBL
    {
        private TransactionScopeFactory transactionScopeFactory;
        /// <summary>
        /// Daily cap compared inclusively in RentBook: with 3, a member who has rented 2 books
        /// today may rent a third, and one who has rented 3 already gets RentCountLimited.
        /// </summary>
        private int maxRentCountPerDay = 3;

        public RentBookBL()
        { 
        }

        public RentBookBL(TransactionScopeFactory factory)
        { 
            this.transactionScopeFactory = factory;
        }

        /// <summary>
        /// No range check is made; a value of 0 refuses every rent whose daily count is 0 or more.
        /// </summary>
        public int MaxRentCountPerDay
        {
            get
            {
                return this.maxRentCountPerDay;
            }
            set
            {
                this.maxRentCountPerDay = value;
            }
        }

        public TransactionScopeFactory TransactionScopeFactory
        {
            set
            {
                this.transactionScopeFactory = value;
            }
        }

        public RentBookResult RentBook(string memberID, string bookID)
        {
            RentBookResult result = RentBookResult.Succeed;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                MemberBEM memberBEM = new MemberBEM(ts);
                RentRecordBEM rentBEM = new RentRecordBEM(ts);

                // An unknown memberID is refused as MemberDisabled, as a disabled member is.
                Member member = memberBEM.Get(memberID);//将帐号状态作为租书的条件
                if (null == member || false == member.Enabled)
                {
                    result = RentBookResult.MemberDisabled;
                }
                else
                {
                    // Counts only this member's rents on the current date; bookID takes no part in
                    // the checks.
                    int count = rentBEM.GetRentCount(memberID,new Date(DateTime.Now));
                    if (count >= this.maxRentCountPerDay)
                    {
                        result = RentBookResult.RentCountLimited;
                    }
                    else
                    {
                        // Reached only when both checks pass; result keeps its Succeed value here.
                        RentRecord rentRecord = new RentRecord(memberID,bookID);
                        rentBEM.Insert(rentRecord);
                    }
                }
                // Commit runs for every outcome, including refusals that inserted nothing.
                ts.Commit();
            }
            return result;
        }

        public IList<RentRecord> GetRentRecordList(string memberID, bool returned)
        {
            IList<RentRecord> result = null;

            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                RentRecordBEM bem = new RentRecordBEM(ts);
                result = bem.GetRentRecordList(memberID,returned);
                ts.Commit();
            }
            return result;
        }

        /// <summary>
        /// 获取今天借阅图书的所有会员列表
        /// </summary>
        public IList<Member> GetMemberListWhoRentBookToday()
        {
            IList<Member> result = null;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                RentRecordBEM rentBEM = new RentRecordBEM(ts);
                MemberBEM bem = new MemberBEM(ts);

                // The member IDs are read first and then resolved to Member objects by MemberBEM,
                // both through the same scope.
                IList<string> memberIDList = rentBEM.GetMemberIDListWhoRentBookToday();

                result = bem.GetMemberList(memberIDList);

                ts.Commit();
            }
            return result;
        }

        /// <summary>
        /// 获取指定页的租书记录
        /// </summary>
        public RentRecord[] GetPage(bool returned, int pageSize, int pageIndex)
        {
            RentRecord[] result = null;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                RentRecordBEM bem = new RentRecordBEM(ts);
                // pageSize and pageIndex are passed on unchanged, with no range check here.
                result = bem.GetPage(returned, pageSize, pageIndex);
                ts.Commit();
            }
            return result;
        }

        /// <summary>
        /// 删除已经归还的记录
        /// </summary>
        public void DeleteReturnedRecord(int daysAgo)
        {
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                RentRecordBEM bem = new RentRecordBEM(ts);
                // daysAgo is passed on unchanged; how it selects records is decided by
                // RentRecordBEM.
                bem.DeleteReturnedRecord(daysAgo);
                ts.Commit();
            }
        }
    }
}
