/*
 * Holds the ordered column names that form a table's primary key and renders them as text: a
 * comma-joined name list, the row's key values joined by commas, or a Where clause matching a
 * DataRow. AddSubKey skips blank names and exact repeats, but the list-taking constructor and the
 * KeyColumnList setter take a list as given, without those checks.
 */
using System;

using System.Collections.Generic;
using System.Data;

namespace DataRabbit.DBAccessing.Schema
{
    /// <summary>
    /// 一个表的主键
    /// </summary>
    public class PrimaryKey
    {
        private IList<string> subKeyList = new List<string>();//组成主键的一个或者多个子键

        public PrimaryKey()
        {
        }

        /// <summary>
        /// A null list keeps the empty default; otherwise the caller's list object itself is kept,
        /// so later changes to it show here.
        /// </summary>
        public PrimaryKey(IList<string> keyList)
        {
            if (null != keyList)
            {
                this.subKeyList = keyList;
            }
        }

        /// <summary>
        /// 由逗号连接的主键名解析成主键对象。如"ID,NAME"
        /// </summary>
        /// <param name="primaryKeyStr"></param>
        /// <returns></returns>
        public static PrimaryKey ParsePrimaryKeyString(string primaryKeyStr)
        {
            PrimaryKey pKey = new PrimaryKey();
            // "ID,NAME" gives ID and NAME; "ID, NAME" keeps the leading space in " NAME", since
            // AddSubKey trims only for its blank test, and empty pieces from ",," are skipped.
            string[] names = primaryKeyStr.Split(new char[] { ',' });
            foreach (string name in names)
            {
                pKey.AddSubKey(name);
            }
            return pKey;
        }

        public void AddSubKey(string subKey)
        {
            if (null == subKey || subKey.Trim() == "")
            {
                return;
            }
            foreach (string key in this.subKeyList)
            {
                // Names are compared with case, so ID and id both stay.
                if (key == subKey)
                {
                    return;
                }
            }
            this.subKeyList.Add(subKey);
        }

        public void RemoveSubKey(string keyName)
        {
            this.subKeyList.Remove(keyName);
        }

        public void Clear()
        {
            this.subKeyList.Clear();
        }

        public bool ContainsKey(string colName)
        {
            foreach (string key in this.subKeyList)
            {
                if (key == colName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否是联合主键
        /// </summary>
        public bool IsUnionPKey
        {
            get
            {
                // True only with two or more columns.
                return subKeyList.Count > 1;
            }
        }

        /// <summary>
        /// 构成这个主键的所有列名
        /// </summary>
        public IList<string> KeyColumnList
        {
            get
            {
                return this.subKeyList;
            }
            set { this.subKeyList = value; }
        }

        public string GetPKeyString()
        {
            string strRet = "";
            // ID and NAME give "ID,NAME"; no columns give an empty string.
            for (int i = 0; i < this.subKeyList.Count; i++)
            {
                strRet += this.subKeyList[i];
                if (i != this.subKeyList.Count - 1)
                {
                    strRet += ",";
                }
            }
            return strRet;
        }

        public string GetPKeyValueString(DataRow row)
        {
            string strRet = "";
            for (int i = 0; i < this.subKeyList.Count; i++)
            {
                // A key column the row lacks makes the DataRow indexer throw.
                strRet += row[this.subKeyList[i]].ToString();
                if (i != this.subKeyList.Count - 1)
                {
                    strRet += ",";
                }
            }
            return strRet;
        }

        public string GetWhereString(DataRow row)
        {
            string strRet = "Where ";
            for (int i = 0; i < this.subKeyList.Count; i++)
            {
                string keyName = this.subKeyList[i];
                // Every value is quoted as text with single quotes doubled: ID 5 and NAME a'b give
                // Where ID='5' and NAME='a''b'.
                strRet += string.Format("{0}='{1}'", keyName, row[keyName].ToString().Replace("'", "''"));
                if (i != this.subKeyList.Count - 1)
                {
                    strRet += " and ";
                }
            }

            return strRet;
        }

        public int Count
        {
            get
            {
                return this.subKeyList.Count;
            }
        }

    }
}
