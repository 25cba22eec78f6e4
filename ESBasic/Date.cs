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
    }
}
