/*
 * Declares the business-logic contracts the forms call through: member login, registration and
 * bulk state change; renting books and querying, paging or purging rent records; and listing books
 * and presses. The forms receive implementations from outside and depend only on these signatures.
 */
using System.Collections.Generic;
using DRTest.Entity;

namespace DRTest.BLInterface
{
    /// <summary>
    /// 会员的业务逻辑
    /// </summary>
    public interface IMemberBL
    {
        LoginResult Login(string memberID, string passwordMD5);
        RegisterResult Register(string memberID, string name, string passwordMD5, UserLevel level);
        void ChangeState(UserLevel level, bool enabled);
    }

    /// <summary>
    /// 借书的业务逻辑
    /// </summary>
    public interface IRentBookBL
    {
        RentBookResult RentBook(string memberID, string bookID);
        IList<RentRecord> GetRentRecordList(string memberID, bool returned);
        IList<Member> GetMemberListWhoRentBookToday();
        /// <summary>
        /// The admin form passes a page index that counts from 0 and a page size of at least 1.
        /// </summary>
        RentRecord[] GetPage(bool returned, int pageSize, int pageIndex);
        void DeleteReturnedRecord(int daysAgo);
    }

    /// <summary>
    /// 图书的业务逻辑
    /// </summary>
    public interface IBookBL
    {
        IList<Book> GetBookList();
        Book GetExpensiveBook();
        IList<string> GetPressList();
    }
}
