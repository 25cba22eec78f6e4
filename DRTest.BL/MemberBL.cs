/*
 * Checks logins, registers members and switches member state, each call opening a scope from the
 * injected TransactionScopeFactory, binding a MemberBEM to it, reading or writing through it and
 * committing. The factory must be given through the constructor or the TransactionScopeFactory
 * setter before any method runs, since the parameterless constructor leaves it null. Passwords
 * arrive as the value named passwordMD5 and are stored only as SecurityHelper salted hashes, which
 * Login verifies with CheckSaltedHash.
 */
using System;
using DRTest.BLInterface;
using DRTest.BEM;
using DataRabbit.DBAccessing.Application;
using DRTest.Entity;
using ESBasic.Security;

namespace DRTest.BL
{
    public class MemberBL:IMemberBL
    {
        private TransactionScopeFactory transactionScopeFactory;

        public MemberBL()
        {
        }

        public MemberBL(TransactionScopeFactory factory)
        { 
            this.transactionScopeFactory = factory;
        }

        public TransactionScopeFactory TransactionScopeFactory
        {
            set
            { 
                this.transactionScopeFactory = value;
            }
        }

        public LoginResult Login(string memberID, string passwordMD5)
        {
            // Every branch below assigns result, so this starting value is never returned as is.
            LoginResult result = LoginResult.Succeed;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                MemberBEM bem = new MemberBEM(ts);
                Member member = bem.Get(memberID);
                // The checks run in a fixed order: missing member, then password, then Enabled, so
                // a disabled member who gives a wrong password gets PasswordError, not
                // MemberDisabled.
                if (null == member)
                {
                    result = LoginResult.MemberNotExist;
                }
                else if (false == SecurityHelper.CheckSaltedHash(passwordMD5, member.Password))
                {
                    result = LoginResult.PasswordError;
                }
                else if (false == member.Enabled)
                {
                    result = LoginResult.MemberDisabled;
                }
                else
                {
                    result = LoginResult.Succeed;
                    // Only a successful login updates the record; failed attempts leave
                    // LastLoginTime unchanged. An unsalted MD5 digest stored earlier (the only
                    // stored value equal to the one given) is replaced by a salted hash.
                    member.LastLoginTime = DateTime.Now;
                    if (member.Password == passwordMD5)
                    {
                        member.Password = SecurityHelper.SaltedHash(passwordMD5);
                    }
                    bem.Update(member);
                }
                // Commit runs for every outcome, including the failure results, which write
                // nothing.
                ts.Commit();
            }
            return result;
        }

        public RegisterResult Register(string memberID, string name, string passwordMD5, UserLevel level)
        {
            RegisterResult result = RegisterResult.Succeed;
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                MemberBEM bem = new MemberBEM(ts);
                Member member = bem.Get(memberID);
                // An existing ID is reported as MemberIDAlreadyExist and nothing is inserted; the
                // lookup and the insert share one scope.
                if (null != member)
                {
                    result = RegisterResult.MemberIDAlreadyExist;
                }
                else
                {
                    // The given value is salted before storage, so Login's CheckSaltedHash can
                    // verify it later.
                    Member newMember = new Member(memberID, name, SecurityHelper.SaltedHash(passwordMD5), level);
                    bem.Insert(newMember);
                    result = RegisterResult.Succeed;
                }
                ts.Commit();
            }
            return result;
        }

        public void ChangeState(UserLevel level, bool enabled)
        {
            using (TransactionScope ts = this.transactionScopeFactory.NewTransactionScope())
            {
                MemberBEM bem = new MemberBEM(ts);
                // The change is selected by level alone, so no single member ID is involved.
                bem.ChangeState(level, enabled);
                ts.Commit();
            }
        }
    }
}
