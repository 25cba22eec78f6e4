/*
 * Pairs a generated proxy type with the concrete type and interface it stands for, and IsFrom
 * tells whether a bag belongs to a given pair.
 */
namespace ESBasic.Emit
{
	/// <summary>
	/// 保存原始类型、接口类型与动态生成的代理类型
	/// </summary>
    public class ProxyTypeBag
    {
        private System.Type originType;
        private System.Type interfaceType;
        private System.Type dynamicType;

        /// <summary>
        /// Leaves all three types null until the setters assign them.
        /// </summary>
        public ProxyTypeBag()
        { }

        public ProxyTypeBag(System.Type origin, System.Type interf, System.Type dynamic)
        {
            // The arguments are stored as given, with no null or compatibility checks.
            this.originType = origin;
            this.interfaceType = interf;
            this.dynamicType = dynamic;
        }

        public System.Type OriginType
        {
            get
            {
                return this.originType;
            }
            set
            {
                this.originType = value;
            }
        }

        public System.Type InterfaceType
        {
            get
            {
                return this.interfaceType;
            }
            set
            {
                this.interfaceType = value;
            }
        }

        public System.Type DynamicType
        {
            get
            {
                return this.dynamicType;
            }
            set
            {
                this.dynamicType = value;
            }
        }

        /// <summary>
        /// Matches on the origin and interface only, using Type equality, so DynamicType plays no
        /// part and two bags holding different proxies for the same pair both match.
        /// </summary>
        public bool IsFrom(System.Type origin, System.Type interf)
        {
            // Two nulls also match, so a bag made with the parameterless constructor matches a
            // query for null types.
            if (this.originType == origin && this.interfaceType == interf)
            {
                return true;
            }
            return false;
        }

    }
}
