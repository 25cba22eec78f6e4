// Part of the ESBasic base library used by the DataRabbit parts.
using System;

namespace ESBasic
{
    /// <summary>
    /// 日期（不含时间部分）。
    /// </summary>
    [Serializable]
    public class Date
    {
        private int year;
        private int month;
        private int day;

        /// <summary>
        /// Keeps only the date part of the given time.
        /// </summary>
        public Date(DateTime time)
        {
            this.year = time.Year;
            this.month = time.Month;
            this.day = time.Day;
        }

        public int Year
        {
            get
            {
                return this.year;
            }
        }

        public int Month
        {
            get
            {
                return this.month;
            }
        }

        public int Day
        {
            get
            {
                return this.day;
            }
        }

        /// <summary>
        /// 该日期的零点。
        /// </summary>
        public DateTime ToDateTime()
        {
            return new DateTime(this.year, this.month, this.day);
        }

        /// <summary>
        /// 返回加上指定天数（可为负）后的新日期，本对象不变。
        /// </summary>
        public Date AddDays(int days)
        {
            return new Date(this.ToDateTime().AddDays(days));
        }

        /// <summary>
        /// yyyy-MM-dd
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:D4}-{1:D2}-{2:D2}", this.year, this.month, this.day);
        }
    }
}
