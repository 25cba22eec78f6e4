using System;
using DataRabbit;
using ESBasic;


namespace DRTest.Entity
{
    /// <summary>
    /// 图书
    /// </summary>
    [Serializable]
    public class Book : IEntity<string>
    {																				
		
		#region Model
        /// <summary>
        /// 表名：Book
        /// </summary>
        public const string TableName = "Book";
        /// <summary>
        /// 图书编号
        /// 数据库字段信息:ID, nvarchar(40), 0
        /// </summary>
        public const string _ID = "ID";
        /// <summary>
        /// 书名
        /// 数据库字段信息:Name, nvarchar(200), 0
        /// </summary>
        public const string _Name = "Name";
        /// <summary>
        /// 作者
        /// 数据库字段信息:Author, nvarchar(200), 0
        /// </summary>
        public const string _Author = "Author";
        /// <summary>
        /// 价格
        /// 数据库字段信息:Price, decimal, 0
        /// </summary>
        public const string _Price = "Price";
        /// <summary>
        /// 出版社
        /// 数据库字段信息:Press, nvarchar(200), 0
        /// </summary>
        public const string _Press = "Press";
        /// <summary>
        /// 出版时间
        /// 数据库字段信息:ReleaseTime, datetime, 0
        /// </summary>
        public const string _ReleaseTime = "ReleaseTime";		
		#endregion     
        

        #region Constructor
		
	    /// <summary>
        /// Constructor
        /// </summary>
        public Book()
        {
		
        }
        #endregion

        #region Property
		
        /// <summary>
        /// 图书编号
        /// </summary>
        private string m_ID = "";
        /// <summary>
        /// 图书编号
        /// </summary>
        public string ID
        {
            // The ID is the primary key and the column holds at most 40 characters, matching
            // RentRecord.BookID.
            set { this.m_ID = value; }
            get { return this.m_ID; }
        }


        /// <summary>
        /// 书名
        /// </summary>
        private string m_Name = "";
        /// <summary>
        /// 书名
        /// </summary>
        public string Name
        {
            set { this.m_Name = value; }
            get { return this.m_Name; }
        }


        /// <summary>
        /// 作者
        /// </summary>
        private string m_Author = "";
        /// <summary>
        /// 作者
        /// </summary>
        public string Author
        {
            set { this.m_Author = value; }
            get { return this.m_Author; }
        }


        /// <summary>
        /// 价格
        /// </summary>
        private decimal m_Price = 0;
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price
        {
            // No range check is made here; zero is the default, and negative values are accepted.
            set { this.m_Price = value; }
            get { return this.m_Price; }
        }


        /// <summary>
        /// 出版社
        /// </summary>
        private string m_Press = "";
        /// <summary>
        /// 出版社
        /// </summary>
        public string Press
        {
            set { this.m_Press = value; }
            get { return this.m_Press; }
        }


        /// <summary>
        /// 出版时间
        /// </summary>
        private DateTime m_ReleaseTime = DateTime.Now;
        /// <summary>
        /// 出版时间
        /// </summary>
        public DateTime ReleaseTime
        {
            // Defaults to the construction time rather than an unknown date, so an unset release
            // time looks like a real one.
            set { this.m_ReleaseTime = value; }
            get { return this.m_ReleaseTime; }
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
