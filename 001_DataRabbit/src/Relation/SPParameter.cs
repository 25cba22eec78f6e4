using System;
using System.Data;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// One parameter of a stored procedure call. Name is given without the parameter prefix.
    /// </summary>
    public class SPParameter
    {
        public SPParameter(string name, object value)
            : this(name, value, ParameterDirection.Input, value == null ? typeof(string) : value.GetType())
        {
        }

        public SPParameter(string name, object value, ParameterDirection direction, Type paraType)
        {
            this.Name = name;
            this.Value = value;
            this.Direction = direction;
            this.ParaType = paraType;
        }

        public string Name { get; set; }

        public object Value { get; set; }

        private ParameterDirection direction = ParameterDirection.Input;
        public ParameterDirection Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        public Type ParaType { get; set; }
    }
}
