using System;
using DataRabbit;
using ESBasic;


namespace DRTest.Entity
{
    /// <summary>
    /// 会员
    /// </summary>
    [Serializable]
    public class Member : IEntity<string>
    {																				
		
		#region Model
        
        /// <summary>
        /// 表名：Member
        /// </summary>
        public const string TableName = "Member";	
		/// <summary>
		/// 会员帐号
		/// 数据库字段信息:ID, nvarchar(20), 0
		/// </summary>
		public const string _ID="ID";
		/// <summary>
		/// 密码(MD5 值的加盐哈希)
		/// 数据库字段信息:Password, nvarchar(32), 0
		/// </summary>
		public const string _Password="Password";
		/// <summary>
		/// 名称
		/// 数据库字段信息:Name, nvarchar(32), 0
		/// </summary>
		public const string _Name="Name";
		/// <summary>
		/// 会员级别(和会员类型相关)：学生，老师，行政人员
		/// 数据库字段信息:UserLevel, tinyint, 0
		/// </summary>
		public const string _UserLevel="UserLevel";
		/// <summary>
		/// 是否可用(默认为true)：人为控制
		/// 数据库字段信息:Enabled, tinyint, 0
		/// </summary>
		public const string _Enabled="Enabled";
		/// <summary>
		/// 最后登录时间
		/// 数据库字段信息:LastLoginTime, datetime, 0
		/// </summary>
		public const string _LastLoginTime="LastLoginTime";
		/// <summary>
		/// 注册时间
		/// 数据库字段信息:RegisterTime, datetime, 0
		/// </summary>
		public const string _RegisterTime="RegisterTime";		
		#endregion     
        

        #region Constructor
		
	    /// <summary>
        /// Constructor
        /// </summary>
        public Member()
        {
        }
        
		
		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="memberID">会员ID</param>
        /// <param name="name">名称</param>
        /// <param name="pwdMD5">密码 MD5 值的加盐哈希</param>
        /// <param name="level">级别</param>
        public Member(string memberID, string name, string pwdMD5,UserLevel level)
        {
            // The account ID is also the primary key returned by GetPKeyValue, and the column
            // holds at most 20 characters.
            this.ID = memberID;
            this.Name = name;
            // Stores the caller's hash as given; no hashing happens here, and the column holds 32
            // characters, the length of an MD5 hex string.
            this.Password = pwdMD5;
            // The enum is stored as its numeric value, so Student is 0, Teacher 1 and AdminStaff
            // 2; renumbering the enum changes what existing rows mean.
            this.UserLevel = (byte) level;
            // Only this constructor enables the member; the parameterless one leaves Enabled
            // false, so a member built that way cannot pass an enabled check until it is set.
            this.Enabled = true;
        }
        #endregion

        #region Property
		
        /// <summary>
        /// 会员帐号
        /// </summary>
        private string m_ID = "";
        /// <summary>
        /// 会员帐号
        /// </summary>
        public string ID
        {
            set { this.m_ID = value; }
            get { return this.m_ID; }
        }


        /// <summary>
        /// 密码(MD5 值的加盐哈希)
        /// </summary>
        private string m_Password = "";
        /// <summary>
        /// 密码(MD5 值的加盐哈希)
        /// </summary>
        public string Password
        {
            set { this.m_Password = value; }
            get { return this.m_Password; }
        }


        /// <summary>
        /// 名称
        /// </summary>
        private string m_Name = "";
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            set { this.m_Name = value; }
            get { return this.m_Name; }
        }


        /// <summary>
        /// 会员级别(和会员类型相关)：学生，老师，行政人员
        /// </summary>
        private byte m_UserLevel = 0;
        /// <summary>
        /// 会员级别(和会员类型相关)：学生，老师，行政人员
        /// </summary>
        public byte UserLevel
        {
            // Any byte is accepted, including values with no UserLevel member; casting such a
            // value back to the enum gives an unnamed number.
            set { this.m_UserLevel = value; }
            get { return this.m_UserLevel; }
        }


        /// <summary>
        /// 是否可用(默认为true)：人为控制
        /// </summary>
        private bool m_Enabled = false;
        /// <summary>
        /// 是否可用(默认为true)：人为控制
        /// </summary>
        public bool Enabled
        {
            set { this.m_Enabled = value; }
            get { return this.m_Enabled; }
        }


        /// <summary>
        /// 最后登录时间
        /// </summary>
        private DateTime m_LastLoginTime = DateTime.Now;
        /// <summary>
        /// 最后登录时间
        /// </summary>
        public DateTime LastLoginTime
        {
            // Defaults to the time the object was created, not a real login, until a stored value
            // is loaded.
            set { this.m_LastLoginTime = value; }
            get { return this.m_LastLoginTime; }
        }


        /// <summary>
        /// 注册时间
        /// </summary>
        private DateTime m_RegisterTime = DateTime.Now;
        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime RegisterTime
        {
            set { this.m_RegisterTime = value; }
            get { return this.m_RegisterTime; }
        }
		#endregion       
	    
        #region IEntity

        /// <summary>
        /// 获取主键的值
        /// </summary>
        public string GetPKeyValue()
        {
            // The key comes straight from ID, so changing ID after saving points the entity at
            // another row.
            return this.ID;
        }

        public override string ToString()
        {
            // Throws if ID or Name has been set to null; both start as empty strings.
            return this.ID.ToString() + " " + this.Name.ToString();
        }
	
		#endregion
    }
}
