/*
 * Holds a logic expression whose placeholder keys (such as "&1") stand for Filter objects, and
 * turns the pair into one SQL boolean clause. GetBooleanExpression swaps each key for its filter's
 * own expression in parentheses and gives every filter a parameter name. It records each filter's
 * name in the caller's dictionary and advances the caller's index, so several trees can share one
 * command without name clashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataRabbit.DBAccessing.Core;

using ESBasic.Helpers;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// 保存筛选树的所有信息，包括逻辑关系树、筛选值映射
    /// </summary>
    [Serializable]
    public class AgileFilterTree :IFilterTree
    {
        private string logicExpression;
        private IDictionary<string, Filter> filterMapping;

        /// <summary>
        /// 构造筛选树信息.
        /// </summary>
        /// <param name="logic_Expression">逻辑关系树,如"(&1 &&(&2 || &3)) || &4".</param>
        /// <param name="filter_Mapping">筛选关系集合,如"&1" - filer1.</param>
        public AgileFilterTree(string logic_Expression, IDictionary<string, Filter> filter_Mapping)
        {
            this.logicExpression = logic_Expression;
            this.filterMapping = filter_Mapping;
        }

        /// <summary>
        /// 返回Entity.FilterList类型的链表.
        /// </summary>
        public IList<Filter> FilterList
        {
            // Builds a new list on each read, so adding to or removing from it leaves the mapping
            // unchanged; order follows the dictionary's value enumeration.
            get
            {
                IList<Filter> list = new List<Filter>();
                foreach (Filter val in this.filterMapping.Values )
                {
                    list.Add(val);
                }

                return list;
            }
        }

        /// <summary>
        /// Returns null when the expression or the mapping is null, leaving the dictionary and
        /// index untouched.
        /// </summary>
        public string GetBooleanExpression(DataRabbit.DBAccessing.Core.IDataElementFactory eleFactory, ref IDictionary<Filter, string> dic_Filter_paraName, ref int maxParaIndex)
        {
            if (null == this.filterMapping || null == this.logicExpression)
            {
                return null;
            }

            string express = this.logicExpression;
            // Longer keys go first, so "&1" cannot rewrite part of "&10".
            foreach (string keyTree in this.filterMapping.Keys.OrderByDescending(k => k.Length))
            {
                Filter filter = this.filterMapping[keyTree];
                // Example: ColumnName "Age" with maxParaIndex 3 gives "Age3", and the index
                // becomes 4.
                string paraName = filter.ColumnName + maxParaIndex.ToString();
                // Under the IDictionary contract, Add throws if the same Filter object sits under
                // two keys.
                dic_Filter_paraName.Add(filter, paraName);

                maxParaIndex++;
                string val = filter.GetBooleanExpression(eleFactory,paraName);
                express = express.Replace(keyTree, string.Format("({0})", val));
            }

            // Runs after substitution, so "&&" or "||" inside a filter's own expression is
            // rewritten too.
            express = express.Replace("&&", " and ");
            express = express.Replace("||", " or ");
            return express;
        }
    }
}
