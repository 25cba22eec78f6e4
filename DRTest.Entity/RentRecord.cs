using System;
using DataRabbit;
using ESBasic;


namespace DRTest.Entity
{
    /// <summary>
    /// 借书记录
    /// </summary>
    [Serializable]
    public class RentRecord : IEntity<int>
    {																
		#region Model
        
        /// <summary>
        /// 表名：RentRecord
        /// </summary>
        public const string TableName = "RentRecord";
                
		/// <summary>
		/// 自动编号
		/// 数据库字段信息:AutoID, int, 0
		/// </summary>
		public const string _AutoID="AutoID";
		/// <summary>
		/// 会员编号
		/// 数据库字段信息:MemberID, nvarchar(20), 0
		/// </summary>
		public const string _MemberID="MemberID";
		/// <summary>
		/// 图书编号
		/// 数据库字段信息:BookID, nvarchar(40), 0
		/// </summary>
		public const string _BookID="BookID";
		/// <summary>
		/// 借书时间
		/// 数据库字段信息:RentTime, datetime, 0
		/// </summary>
		public const string _RentTime="RentTime";
		/// <summary>
		/// 是否已归还
		/// 数据库字段信息:Returned, tinyint, 0
		/// </summary>
		public const string _Returned="Returned";
		/// <summary>
		/// 归还时间
		/// 数据库字段信息:ReturnTime, datetime, 0
		/// </summary>
		public const string _ReturnTime="ReturnTime";		
		#endregion     
        
        #region Constructor
		
	    /// <summary>
        /// Constructor
        /// </summary>
        public RentRecord()
        {
        }
        

		/// <summary>
        /// Constructor
        /// </summary>
        public RentRecord(string memberID, string bookID)
        {
            // RentTime is the construction time and Returned is false, so a new record stands for
            // a loan starting now.
            this.MemberID = memberID;
            // Book IDs are up to 40 characters, the same width as Book.ID.
            this.BookID = bookID;
        }
        #endregion

        #region Property
		
        /// <summary>
        /// 自动编号
        /// </summary>
        private int m_AutoID = 0;
        /// <summary>
        /// 自动编号
        /// </summary>
        public int AutoID
        {
            // Stays 0 until a value is assigned, so a record that has not been saved or reloaded
            // has key 0.
            set { this.m_AutoID = value; }
            get { return this.m_AutoID; }
        }


        /// <summary>
        /// 会员编号
        /// </summary>
        private string m_MemberID = "";
        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemberID
        {
            set { this.m_MemberID = value; }
            get { return this.m_MemberID; }
        }


        /// <summary>
        /// 图书编号
        /// </summary>
        private string m_BookID = "";
        /// <summary>
        /// 图书编号
        /// </summary>
        public string BookID
        {
            set { this.m_BookID = value; }
            get { return this.m_BookID; }
        }


        /// <summary>
        /// 借书时间
        /// </summary>
        private DateTime m_RentTime = DateTime.Now;
        /// <summary>
        /// 借书时间
        /// </summary>
        public DateTime RentTime
        {
            set { this.m_RentTime = value; }
            get { return this.m_RentTime; }
        }


        /// <summary>
        /// 是否已归还
        /// </summary>
        private bool m_Returned = false;
        /// <summary>
        /// 是否已归还
        /// </summary>
        public bool Returned
        {
            // Returned is the flag to read; ReturnTime holds the construction time even while this
            // is false.
            set { this.m_Returned = value; }
            get { return this.m_Returned; }
        }


        /// <summary>
        /// 归还时间
        /// </summary>
        private DateTime m_ReturnTime = DateTime.Now;
        /// <summary>
        /// 归还时间
        /// </summary>
        public DateTime ReturnTime
        {
            // Meaningful only when Returned is true; otherwise it is just the construction time.
            set { this.m_ReturnTime = value; }
            get { return this.m_ReturnTime; }
        }
		#endregion       
	    
        #region IEntity

        /// <summary>
        /// 获取主键的值
        /// </summary>
        public int GetPKeyValue()
        {
            // Until AutoID is assigned, every new record reports the same key, 0.
            return this.AutoID;
        }

        public override string ToString()
        {
            // Shows only the numeric key, so unsaved records all print as 0.
            return this.AutoID.ToString();
        }
	
		#endregion
    }
}
