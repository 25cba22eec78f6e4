/*
 * Adds, reads and updates Member rows within a caller-supplied TransactionScope held in one field,
 * so all calls on an instance share that scope and any transaction it carries. Each method asks
 * the scope for a new Member accessor and hands it a single operation. The operations are insert,
 * single-row or multi-row read by ID, whole-entity update, and a column-only bulk update.
 */
using System.Collections.Generic;

using DataRabbit;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing;

using DRTest.Entity;

namespace DRTest.BEM
{
    /// <summary>
    /// 会员领域模型
    /// </summary>
    public class MemberBEM
    {
        #region 构造函数
        private TransactionScope transactionScope;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="scope"></param>
        public MemberBEM(TransactionScope scope)
        {
            this.transactionScope = scope;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 增加会员
        /// </summary>
        /// <param name="member"></param>
        public void Insert(Member member)
        {
            IOrmAccesser<Member> oa = this.transactionScope.NewOrmAccesser<Member>();
            oa.Insert(member);
        }

        /// <summary>
        /// 获取会员
        /// </summary>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public Member Get(string memberID)
        {
            IOrmAccesser<Member> oa = this.transactionScope.NewOrmAccesser<Member>();

            // The lookup matches on the ID column and returns the one member GetOne yields for
            // that key.
            return oa.GetOne(new Filter("ID", memberID));
        }

        /// <summary>
        /// 更新会员
        /// </summary>
        /// <param name="member"></param>
        public void Update(Member member)
        {
            IOrmAccesser<Member> oa = this.transactionScope.NewOrmAccesser<Member>();
            oa.Update(member);
        }

        /// <summary>
        /// 获取指定ID的会员们
        /// </summary>
        /// <param name="memberIDList"></param>
        /// <returns></returns>
        public IList<Member> GetMemberList(IList<string> memberIDList)
        {
            IOrmAccesser<Member> oa = this.transactionScope.NewOrmAccesser<Member>();
            // The In operator matches any ID contained in memberIDList, so one query returns every
            // listed member rather than issuing one query per ID.
            return oa.GetMuch(new Filter("ID", memberIDList, ComparisonOperators.In));
        }

        /// <summary>
        /// 批量改变会员的状态
        /// </summary>
        /// <param name="level"></param>
        /// <param name="enabled"></param>
        public void ChangeState(UserLevel level, bool enabled)
        {
            IOrmAccesser<Member> oa = this.transactionScope.NewOrmAccesser<Member>();

            // Sets only the Enabled column on every member whose UserLevel equals the enum's
            // integer value, without loading any entities; for example, a level whose value is 2
            // with enabled false disables all level-2 members in one call.
            oa.Update(new ColumnItem("Enabled", enabled), new Filter("UserLevel", (int)level));
        }
        #endregion
    }
}
