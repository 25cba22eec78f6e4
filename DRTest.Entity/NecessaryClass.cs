/*
 * Defines the member levels and the outcomes of registering, logging in and renting a book, each
 * value labelled by an EnumDescription attribute. Member's constructor casts UserLevel to a byte,
 * so 0 to 2 are the stored values.
 */
using ESBasic;
using ESBasic.Security;

namespace DRTest.Entity
{
    /// <summary>
    /// 会员级别
    /// </summary>
    [EnumDescription( "会员级别")]
    public enum UserLevel
    {
        /// <summary>
        /// Student is 0, the same as the default UserLevel of a Member built without arguments.
        /// </summary>
        [EnumDescription("学生")]
        Student = 0,
        [EnumDescription("老师")]
        Teacher = 1,
        [EnumDescription("行政人员")]
        AdminStaff = 2,
    }

    /// <summary>
    /// 注册会员结果
    /// </summary>
    [EnumDescription("注册会员结果")]
    public enum RegisterResult
    {
        /// <summary>
        /// The result enums start at 1, so their default value of 0 matches no named member.
        /// </summary>
        [EnumDescription("成功")]
        Succeed = 1,
        [EnumDescription("会员帐号已存在")]
        MemberIDAlreadyExist = 2,
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    [EnumDescription("登录结果")]
    public enum LoginResult
    {
        [EnumDescription("成功")]
        Succeed = 1,
        [EnumDescription("密码错误")]
        PasswordError = 2,
        [EnumDescription("会员不存在")]
        MemberNotExist = 3,
        [EnumDescription("会员已停用")]
        MemberDisabled = 4,
    }

    /// <summary>
    /// 借书结果
    /// </summary>
    [EnumDescription("借书结果")]
    public enum RentBookResult
    {
        [EnumDescription("成功")]
        Succeed = 1,
        [EnumDescription("会员已停用")]
        MemberDisabled = 2,
        [EnumDescription("已达到每天的租借次数限制")]
        RentCountLimited = 3,
    }
}
