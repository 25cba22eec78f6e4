using System;

namespace DataRabbit.DBAccessing
{
    /// <summary>
    /// Where and how to reach one database. Serializable, because the designer resource of the
    /// entity generator's form holds one.
    /// </summary>
    [Serializable]
    public class DataConfiguration
    {
        public DataConfiguration()
        {
        }

        public DataConfiguration(DataBaseType dbType, string ip, string userID, string password, string dataBaseName, string dataSource)
        {
            this.DataBaseType = dbType;
            this.IP = ip;
            this.UserID = userID;
            this.Password = password;
            this.DataBaseName = dataBaseName;
            this.DataSource = dataSource;
        }

        public DataBaseType DataBaseType { get; set; }

        /// <summary>
        /// The database server's address (SQL Server).
        /// </summary>
        public string IP { get; set; }

        public string UserID { get; set; }

        public string Password { get; set; }

        public string DataBaseName { get; set; }

        /// <summary>
        /// The data source (service name) that Oracle uses.
        /// </summary>
        public string DataSource { get; set; }

        private int commandTimeoutInSecs = 30;
        public int CommandTimeoutInSecs
        {
            get { return this.commandTimeoutInSecs; }
            set { this.commandTimeoutInSecs = value; }
        }

        /// <summary>
        /// A schema file written by the entity generator, read from the program's folder.
        /// </summary>
        public string DataBaseSchemaFileName { get; set; }
    }
}
