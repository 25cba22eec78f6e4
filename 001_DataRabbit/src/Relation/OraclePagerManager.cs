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
			
				int findIndex = lowerStr.IndexOf("where");

				String _whereStr = pagerParameters.WhereStr.Substring(findIndex+5);
				whereStr += string.Format("( {0} ) and ", _whereStr);
			}
			
			string sqlStr = string.Format(@"select {0} from (select rownum no,{1}.* from {1} where {2} rownum<{3} Order by {4}) where no>={5}",selectedFields,tableName,whereStr,(pageIndex+1)*pageSize,pagerParameters.PKey,pageIndex*pageSize);

			return sqlStr ;
		}
	}
}
