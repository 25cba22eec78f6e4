/*
 * Builds SQL Server page queries with TOP. Without a where clause, earlier pages are skipped by
 * excluding the first pageIndex*pageSize keys with a NOT IN subquery. With a where clause, page 0
 * is a plain TOP query. Later pages take the tail of the filtered rows in reverse key order, then
 * keep the first pageSize of that tail re-sorted in the requested order.
 */
namespace DataRabbit.DBAccessing.Relation
{
    using System;
    using DataRabbit;
    using DataRabbit.DBAccessing.Core;

    /// <summary>
    /// 适合于当前设计方案的SQL分页程序(就SGL SERVER而言)
    /// </summary>
    public class SqlPagerManager : BasePagerManager
    {
        protected override string ConstrutSelectPageStr(int pageIndex)
        {
            if (pagerParameters.WhereStr == "" || pagerParameters.WhereStr == null)
            {
                int pageSize = pagerParameters.PageSize;
                string table = pagerParameters.Table;
                string fields = this.GetFieldString(pagerParameters.Fields,pagerParameters.FieldAlias);
                if (fields.IndexOf("*") < 0)
                {
                    // The key is prepended when the select list does not contain it as a
                    // substring, so the outer ORDER BY has a column to sort on.
                    if (fields.IndexOf(this.pagerParameters.PKey) < 0)
                    {
                        fields = this.pagerParameters.PKey + "," + fields;
                    }
                }
                string ascFlag = this.pagerParameters.Ascending ? "ASC" : "DESC";
                // Example: pageSize 10, pageIndex 2, table T, key Id, ascending gives "select top
                // 10 ... from T where Id not in (select top 20 Id from T ORDER BY Id ASC) ORDER BY
                // <alias> ASC".
                string result = string.Format("select top {0} {1} from {2} where {3} not in (select top {4} {3} from {2} ORDER BY {3} {6}) ORDER BY {5} {6}", pageSize, fields,
                                        table, this.pagerParameters.PKey, pageIndex * pageSize, this.pkeyAlias, ascFlag);
                return result;
            }
            else
            {
                string queryString = "";
                string ascFlag =this.pagerParameters.Ascending ? "ASC" : "DESC";
                string ascFlagRevert = this.pagerParameters.Ascending ? "DESC" : "ASC";
                int pageSize = pagerParameters.PageSize;
                string table = pagerParameters.Table;
                string fields = this.GetFieldString(pagerParameters.Fields,pagerParameters.FieldAlias);
                if (fields.IndexOf("*") < 0 && fields.IndexOf(this.pagerParameters.PKey) < 0)
                {
                    fields = this.pagerParameters.PKey + "," + fields;
                }
                // WhereStr is placed right after the table name with no keyword added, so it must
                // carry its own WHERE.
                string whereStr = pagerParameters.WhereStr;
                if (pageIndex == 0)
                {
                    return string.Format(
                               "Select top {0} {1} from {2} {3} ORDER BY {4} {5}",
                               pageSize,
                               fields,
                               table,
                               whereStr,
                               pagerParameters.PKey,
                               ascFlag);
                }
                else
                {
                    // Depends on ItemCount from Initialize. Example: 25 items, pageSize 10,
                    // pageIndex 2 gives count 5: the inner query takes the last 5 rows in reverse,
                    // and the outer query returns rows 21–25 in order. pageIndex 1 gives count 15,
                    // and the outer TOP 10 of that tail is rows 11–20.
                    int count = this.ItemCount - pageSize * pageIndex;
                    string tailQuery = string.Format(
                        "Select top {0} {1} from {2} {3} ORDER BY {4} {5} ",
                        count,
                        fields,
                        table,
                        whereStr,
                        pagerParameters.PKey, 
                        ascFlagRevert);
                    // The outer query sorts by pkeyAlias because the derived table exposes the
                    // aliased column names.
                    string result= string.Format(
                        "Select top {0} * from ({1}) DERIVEDTBL ORDER BY {2} {3} ",
                       pageSize,
                       tailQuery,
                       this.pkeyAlias,
                       ascFlag);
                    return result;
                }
            }
        }
    }
}
