/*
 * Builds an Oracle page query: the filtered, ordered rows are numbered with rownum, capped at the
 * page's end and cut below its start.
 */
using System;
using System.Linq;
using System.Data.OracleClient;

namespace DataRabbit.DBAccessing.Relation
{
	/// <summary>
	/// Summary description for OraclePagerManager.
	/// </summary>
	public class OraclePagerManager : BasePagerManager
	{
        protected override string ConstrutSelectPageStr(int pageIndex) 
		{
			Int32 pageSize = pagerParameters.PageSize ;
			String tableName = pagerParameters.Table;
			String selectedFields = GetFieldString(pagerParameters.Fields, pagerParameters.FieldAlias);
			
			string whereStr = "";
			if(pagerParameters.WhereStr !=null && pagerParameters.WhereStr.Trim()!="")
			{		
				string lowerStr = pagerParameters.WhereStr.ToLower();
			
				// Everything after the first "where", found without regard to case, is wrapped in
				// parentheses as the filter.
				int findIndex = lowerStr.IndexOf("where");

				String _whereStr = pagerParameters.WhereStr.Substring(findIndex+5);
				whereStr += string.Format("where ( {0} )", _whereStr);
			}
			
			// pageIndex counts from zero: with pageIndex 2 and pageSize 10, rownum<=30 and no>20
			// keep rows 21 to 30.
			string sqlStr = string.Format(@"select {0} from (select rownum no,{1}.* from (select * from {1} {2} Order by {4}) {1} where rownum<={3}) where no>{5}",selectedFields,tableName,whereStr,(pageIndex+1)*pageSize,pagerParameters.PKey,pageIndex*pageSize);

			return sqlStr ;
		}
	}
}
