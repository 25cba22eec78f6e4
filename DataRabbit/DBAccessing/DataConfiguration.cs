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

        private DataBaseType dataBaseType;
        public DataBaseType DataBaseType
        {
            get { return this.dataBaseType; }
            set { this.dataBaseType = value; }
        }

        private string ip;
        /// <summary>
        /// The database server's address (SQL Server).
        /// </summary>
        public string IP
        {
            get { return this.ip; }
            set { this.ip = value; }
        }

        private string userID;
        public string UserID
        {
            get { return this.userID; }
            set { this.userID = value; }
        }

        private string password;
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        private string dataBaseName;
        public string DataBaseName
        {
            get { return this.dataBaseName; }
            set { this.dataBaseName = value; }
        }

        private string dataSource;
        /// <summary>
        /// The data source (service name) that Oracle uses.
        /// </summary>
        public string DataSource
        {
            get { return this.dataSource; }
            set { this.dataSource = value; }
        }

        private int commandTimeoutInSecs = 30;
        public int CommandTimeoutInSecs
        {
            get { return this.commandTimeoutInSecs; }
            set { this.commandTimeoutInSecs = value; }
        }

        private string dataBaseSchemaFileName;
        /// <summary>
        /// A schema file written by the entity generator, read from the program's folder.
        /// </summary>
        public string DataBaseSchemaFileName
        {
            get { return this.dataBaseSchemaFileName; }
            set { this.dataBaseSchemaFileName = value; }
        }
    }
}
