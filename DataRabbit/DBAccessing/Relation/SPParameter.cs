/*
 * Describes one stored-procedure argument: its name, value, direction and the CLR type the factory
 * uses to build the provider parameter. SPAccesser also uses Name as the key for returned output
 * values.
 */
using System;
using System.Data;

namespace DataRabbit.DBAccessing.Relation
{
    /// <summary>
    /// One parameter of a stored procedure call. Name is given without the parameter prefix.
    /// </summary>
    public class SPParameter
    {
        /// <summary>
        /// The two-argument form makes an input parameter typed from its value, e.g. new
        /// SPParameter("id", 5) gives Input and Int32; a null value is typed as string.
        /// </summary>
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

        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private object value;
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        private ParameterDirection direction = ParameterDirection.Input;
        public ParameterDirection Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        private Type paraType;
        public Type ParaType
        {
            get { return this.paraType; }
            set { this.paraType = value; }
        }
    }
}
