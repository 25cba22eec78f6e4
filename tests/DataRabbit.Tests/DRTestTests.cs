/*
 * Runs the book-lending demo's business classes against a database rebuilt from TestDB.sql before
 * every test. The constructor locates the script by walking up from the test binaries to the
 * folder holding DataRabbit.slnx. It then initialises one TransactionScopeFactory and hands it to
 * the three business objects. The expected values follow from the script's seed rows: members
 * zhangsan, lisi and wangwu, five books, and the rent records the tests name by AutoID.
 */
using System;
using System.IO;
using System.Linq;
using DataRabbit;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DRTest.BEM;
using DRTest.BL;
using DRTest.Entity;
using ESBasic.Security;
using Xunit;

namespace DataRabbit.Tests.DRTest
{
    /// <summary>
    /// The book-lending demo's business logic over TestDB.sql, as DRTest.UI's Program joins it.
    /// </summary>
    public class DRTestTests
    {
        private const string DbName = "DRTestTests";
        /// <summary>
        /// Callers pass the MD5 digest and not the plain text; the seed accounts accept this
        /// digest, as the first Login assert shows.
        /// </summary>
        private static readonly string Pwd = SecurityHelper.MD5String("123456");
        /// <summary>
        /// The factory is created without a configuration; the constructor sets DataConfiguration
        /// before Initialize and creates the business objects only after that.
        /// </summary>
        private readonly TransactionScopeFactory tcf = new TransactionScopeFactory();
        private readonly MemberBL memberBL;
        private readonly RentBookBL rentBookBL;
        private readonly BookBL bookBL;

        public DRTestTests()
        {
            // Each test starts from a fresh load of the demo's script.
            StandInTestDatabase.Fresh(DbName);
            // The test stops here unless RunFile returns 0.
            Assert.Equal(0, DataRabbit.Stubs.ScriptLoader.RunFile(DbName, ScriptPath()));

            DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, "127.0.0.1", "sa", "", DbName, null);
            this.tcf.DataConfiguration = config;
            this.tcf.Initialize();
            this.memberBL = new MemberBL(this.tcf);
            this.rentBookBL = new RentBookBL(this.tcf);
            this.bookBL = new BookBL(this.tcf);
        }

        private static string ScriptPath()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator. Trimming it makes each GetDirectoryName call go
            // up one level; without the trim the first call would return the same folder. If no
            // folder up to the root holds the solution file, GetDirectoryName gives null and
            // Path.Combine throws, so the test fails in its constructor.
            while (!File.Exists(Path.Combine(dir, "DataRabbit.slnx")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return Path.Combine(dir, "DRTest.UI", "TestDB.sql");
        }

        [Fact]
        public void Login_GivesEachOutcome_InTheOrderOfItsChecks()
        {
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("zhangsan", Pwd));
            Assert.Equal(LoginResult.PasswordError, this.memberBL.Login("zhangsan", SecurityHelper.MD5String("x")));
            Assert.Equal(LoginResult.MemberNotExist, this.memberBL.Login("nobody", Pwd));
            // The asserts show that the seed rows leave wangwu disabled and zhangsan enabled.
            Assert.Equal(LoginResult.MemberDisabled, this.memberBL.Login("wangwu", Pwd));
            // The password is checked before the state: a disabled member with a wrong one gets PasswordError.
            Assert.Equal(LoginResult.PasswordError, this.memberBL.Login("wangwu", "x"));
        }

        [Fact]
        public void Register_InsertsAnEnabledMember_AndRefusesATakenID()
        {
            Assert.Equal(RegisterResult.Succeed, this.memberBL.Register("zhaoliu", "赵六", Pwd, UserLevel.Teacher));
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("zhaoliu", Pwd));
            // A taken ID is refused without touching the existing member, so zhangsan's password
            // still works afterwards.
            Assert.Equal(RegisterResult.MemberIDAlreadyExist, this.memberBL.Register("zhangsan", "x", Pwd, UserLevel.Student));
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("zhangsan", Pwd));
        }

        [Fact]
        public void Passwords_AreStoredSalted_AndAnOldDigestIsReplacedAtLogin()
        {
            this.memberBL.Register("zhaoliu", "赵六", Pwd, UserLevel.Teacher);
            this.memberBL.Login("zhangsan", Pwd);
            string[] stored;
            using (TransactionScope ts = this.tcf.NewTransactionScope())
            {
                MemberBEM bem = new MemberBEM(ts);
                // The passwords are read directly through MemberBEM, bypassing MemberBL, to see
                // the stored form.
                stored = new[] { bem.Get("zhaoliu").Password, bem.Get("zhangsan").Password };
            }
            // Neither is the MD5 digest, and the same password is stored as two values.
            Assert.DoesNotContain(Pwd, stored);
            Assert.NotEqual(stored[0], stored[1]);
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("zhangsan", Pwd));
            // The stored value does not work as a password, so Login hashes what it is given and
            // does not compare it with the stored value as it is.
            Assert.Equal(LoginResult.PasswordError, this.memberBL.Login("zhaoliu", stored[0]));
        }

        [Fact]
        public void RentBook_StopsAtTheDailyLimit_AndRefusesDisabledMembers()
        {
            // zhangsan's rentals from earlier days do not count toward today's limit.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(RentBookResult.Succeed, this.rentBookBL.RentBook("zhangsan", "ISBN7-111-00002"));
            }
            // The limit is reached after three rentals today. The count of four unreturned records
            // is these three plus the one zhangsan already held in the seed, ISBN7-111-00003.
            Assert.Equal(RentBookResult.RentCountLimited, this.rentBookBL.RentBook("zhangsan", "ISBN7-111-00002"));
            Assert.Equal(RentBookResult.MemberDisabled, this.rentBookBL.RentBook("wangwu", "ISBN7-111-00002"));
            // A member ID that does not exist gets MemberDisabled; RentBook has no separate
            // not-found result.
            Assert.Equal(RentBookResult.MemberDisabled, this.rentBookBL.RentBook("nobody", "ISBN7-111-00002"));
            Assert.Equal(4, this.rentBookBL.GetRentRecordList("zhangsan", false).Count);
        }

        [Fact]
        public void GetRentRecordList_SplitsAMembersRecordsByReturned()
        {
            // The seed gives zhangsan one returned record and one unreturned record.
            Assert.Equal(new[] { "ISBN7-111-00001" }, this.rentBookBL.GetRentRecordList("zhangsan", true).Select(r => r.BookID));
            Assert.Equal(new[] { "ISBN7-111-00003" }, this.rentBookBL.GetRentRecordList("zhangsan", false).Select(r => r.BookID));
        }

        [Fact]
        public void GetMemberListWhoRentBookToday_ListsEachRenterOnce()
        {
            // The seed holds no rentals dated today. The two rentals below are both by lisi, and
            // lisi is listed once.
            Assert.Empty(this.rentBookBL.GetMemberListWhoRentBookToday());
            this.rentBookBL.RentBook("lisi", "ISBN7-111-00001");
            this.rentBookBL.RentBook("lisi", "ISBN7-111-00004");
            Assert.Equal(new[] { "lisi" }, this.rentBookBL.GetMemberListWhoRentBookToday().Select(m => m.ID));
        }

        [Fact]
        public void GetPage_PagesFromZero_NewestFirst()
        {
            this.rentBookBL.RentBook("lisi", "ISBN7-111-00004");
            // The arguments are (returned, page size, page index). The new rental gets AutoID 4,
            // and unreturned records come newest first: 4, then 2. The returned records are 3 and
            // 1.
            Assert.Equal(new[] { 4 }, this.rentBookBL.GetPage(false, 1, 0).Select(r => r.AutoID));
            Assert.Equal(new[] { 2 }, this.rentBookBL.GetPage(false, 1, 1).Select(r => r.AutoID));
            Assert.Equal(new[] { 3, 1 }, this.rentBookBL.GetPage(true, 10, 0).Select(r => r.AutoID));
        }

        [Fact]
        public void DeleteReturnedRecord_RemovesOldReturnedRecordsOnly()
        {
            // A book returned today (record 4) is younger than 30 days.
            using (TransactionScope ts = this.tcf.NewTransactionScope())
            {
                new RentRecordBEM(ts).Insert(new RentRecord("lisi", "ISBN7-111-00004") { Returned = true });
                ts.Commit();
            }
            // Records 1 and 3 are returned and older than 30 days, so they are removed. Record 4
            // is returned today and stays. Record 2 is unreturned and stays.
            this.rentBookBL.DeleteReturnedRecord(30);
            Assert.Equal(new[] { 4 }, this.rentBookBL.GetPage(true, 10, 0).Select(r => r.AutoID));
            Assert.Equal(new[] { 2 }, this.rentBookBL.GetPage(false, 10, 0).Select(r => r.AutoID));
        }

        [Fact]
        public void ChangeState_SetsEveryMemberOfTheLevel()
        {
            // Going by the asserts, zhangsan is at the Student level and wangwu at AdminStaff.
            // lisi can still log in after both changes.
            this.memberBL.ChangeState(UserLevel.Student, false);
            this.memberBL.ChangeState(UserLevel.AdminStaff, true);
            Assert.Equal(LoginResult.MemberDisabled, this.memberBL.Login("zhangsan", Pwd));
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("wangwu", Pwd));
            Assert.Equal(LoginResult.Succeed, this.memberBL.Login("lisi", Pwd));
        }

        [Fact]
        public void Books_ListMostExpensiveAndPresses()
        {
            Assert.Equal(5, this.bookBL.GetBookList().Count);
            Book book = this.bookBL.GetExpensiveBook();
            Assert.Equal("ISBN7-111-00004", book.ID);
            Assert.Equal(128m, book.Price);
            // Both sides are sorted, so the order in which GetPressList returns the presses does
            // not matter.
            Assert.Equal(new[] { "高等教育出版社", "清华大学出版社", "机械工业出版社" }.OrderBy(p => p), this.bookBL.GetPressList().OrderBy(p => p));
        }
    }
}
