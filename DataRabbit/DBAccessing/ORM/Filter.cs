/*
 * Holds one column condition, a name, a value and a comparison operator that defaults to Equal,
 * and renders it as a SQL fragment with parameter placeholders. The operator text is whatever
 * EnumDescription.GetFieldText gives for the enum value, and the caller must bind parameters named
 * as the placeholders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ESBasic;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// 实体过滤器，用于设置数据库查询，更新等操作的过滤条件
    /// </summary>
    [Serializable]
    public class Filter:ColumnItem
    {
        private ComparisonOperators comparisonOperator = ComparisonOperators.Equal;

        public Filter()
        {
        }

        public Filter(string colName, object colVal)
            : base(colName, colVal)
        {
        }

        public Filter(string colName, object colVal, ComparisonOperators oper)
            : base(colName, colVal)
        {
            this.comparisonOperator = oper;
        }

        /// <summary>
        /// Copies only name and value; the operator is back to Equal.
        /// </summary>
        public Filter(ColumnItem item)
            :base(item.ColumnName, item.ColumnValue)
        {
        }

        /// <summary>
        /// 比较类型，默认是相等
        /// </summary>
        public ComparisonOperators ComparisonOperator
        {
            get { return comparisonOperator; }
            set { comparisonOperator = value; }
        }

        public string GetBooleanExpression(DataRabbit.DBAccessing.Core.IDataElementFactory eleFactory, string paraName)
        {
            string col = eleFactory.FormatFiledSafely(this.ColumnName);
            if (this.ComparisonOperator == ComparisonOperators.In)
            {
                // One parameter per item of the list: paraName_0, paraName_1, ...
                IList<string> paras = new List<string>();
                // For In the value must be IEnumerable or the cast throws; a string value would
                // give one placeholder per character.
                foreach (object item in (IEnumerable)this.ColumnValue)
                {
                    // Count before the Add gives a zero-based suffix.
                    paras.Add(eleFactory.ParameterPrefix + paraName + "_" + paras.Count);
                }
                if (paras.Count == 0)
                {
                    // "in ()" is not SQL: an empty list matches no row.
                    return "1=0";
                }
                return string.Format("{0}{1}({2})", col, EnumDescription.GetFieldText(ComparisonOperator), string.Join(",", paras));
            }

            return string.Format("{0}{1}{2}{3}", col, EnumDescription.GetFieldText(ComparisonOperator), eleFactory.ParameterPrefix, paraName);
        }        
    }
}
