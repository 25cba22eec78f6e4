using System.Collections;
using System.Collections.Generic;
using ESBasic;

using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.ORM;

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Loads linked objects for a mapped entity; runs inside the accesser's transaction, so the
    /// entity passed in is filled in place.
    /// </summary>
    public interface IEntityRelationLoader : ITransactionAccesser
    {
        void LoadChildren(object entity);
        void LoadParents(object entity);
        void LoadFamily(object entity);
        void LoadOffspring(object entity);
    }
}

namespace DataRabbit.DBAccessing.ORM
{
    /// <summary>
    /// Each member's description holds the SQL text inserted into the boolean expression, so Like
    /// and NotLike carry surrounding spaces.
    /// </summary>
    [EnumDescription("比较操作符")]
    public enum ComparisonOperators : int
    {
        [EnumDescription("=")]
        Equal = 0,
        [EnumDescription("!=")]
        NotEqual = 1,
        [EnumDescription(">")]
        Greater = 2,
        [EnumDescription("<")]
        Less = 3,
        [EnumDescription(">=")]
        NotLessThan = 4,
        [EnumDescription("<=")]
        NotGreaterThan = 5,
        /// <summary>
        /// The padding spaces keep the keyword apart from the column name and parameter; removing
        /// them would join the tokens.
        /// </summary>
        [EnumDescription(" like ")]
        Like = 6,
        [EnumDescription(" not like ")]
        NotLike = 7,
        /// <summary>
        /// The filter's value is a list; the condition holds for any of its items.
        /// </summary>
        [EnumDescription(" in ")]
        In = 8
    }

    /// <summary>
    /// 逻辑运算符
    /// </summary>
    [EnumDescription("逻辑运算符")]
    public enum LogicType : int
    {
        /// <summary>
        /// The description is the SQL keyword joined between filters when the expression is built.
        /// </summary>
        [EnumDescription("and")]
        And = 0,
        [EnumDescription("or")]
        Or = 1
    }


    /// <summary>
    /// 可以进行表达式计算的容器
    /// </summary>
    public interface IFilterTree
    {
        /// <summary>
        /// 获得过滤器表列
        /// </summary>
        IList<Filter> FilterList { get; }

        /// <summary>
        /// 获得基于参数的布尔值字符串
        /// eg: ((id = @genealogy_1) and (displaycontent = @genealogy_2)) or (id = @genealogy_3)
        /// </summary>
        /// <param name="dic_Filter_paraName">filter与参数名的映射，用于构建参数时，给参数值赋值；要求返回值的类型为：SortedDictionary(即按参数名做了排序)。如果数据库是Sybase或SqlServer，建议使用SortedList</param>
        string GetBooleanExpression(IDataElementFactory eleFactory, ref IDictionary<Filter, string> dic_Filter_paraName, ref int maxParaIndex);
    }

   

}
