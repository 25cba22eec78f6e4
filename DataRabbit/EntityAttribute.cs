/*
 * Marker attribute allowed on classes only; it carries no data or settings.
 */
namespace DataRabbit
{
    using System;

    /// <summary>
    /// 属性标记值，用来标记某个类为实体类。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityAttribute : System.Attribute
    {
        public EntityAttribute()
            : base()
        {
        }
    }
}
