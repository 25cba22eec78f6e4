/*
 * Names the database kinds DataAccesserFactory keys its accesser classes by.
 */
namespace DataRabbit
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DataBaseType
    {
        SqlServer = 0,
        Oracle = 1,
        Access = 2,
        DB2 = 3,
        SyBase = 4,
        MySQL = 5,
        DM = 6
    }
}
