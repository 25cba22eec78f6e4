// Stands in for the database servers as a whole: plugs the SQLite stand-in into the project
// through its own DataAccesserFactory.Register.
using DataRabbit.DBAccessing.Core;

namespace DataRabbit.Stubs
{
    public static class StandIn
    {
        /// <summary>From now on DataAccesserFactory builds the stand-in accessers (in this AppDomain).</summary>
        public static void Register()
        {
            DataAccesserFactory.Register(DataBaseType.SqlServer, typeof(StandInSqlAccesser));
            // The Oracle stand-in (StandInOracleAccesser) is registered here too, by its developer.
        }
    }
}
