// Stands in for SqlParameter / OracleParameter and their collection (SqliteParameter knows only
// input parameters): a plain parameter whose value the command binds to SQLite when it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace DataRabbit.Stubs
{
    public sealed class StandInParameter : DbParameter
    {
        private DbType? dbType;
        private ParameterDirection direction;
        private bool isNullable;
        private string parameterName;
        private int size;
        private string sourceColumn;
        private bool sourceColumnNullMapping;
        private DataRowVersion sourceVersion;
        private object paraValue;

        public StandInParameter() { Direction = ParameterDirection.Input; SourceVersion = DataRowVersion.Current; }
        public StandInParameter(string name, object value) : this() { ParameterName = name; Value = value; }
        /// <summary>As the project's element factories: the name gets the prefix when it lacks it.</summary>
        public StandInParameter(string prefix, string name, object value, ParameterDirection direction, string sourceColumn)
            : this(name.StartsWith(prefix) ? name : prefix + name, value ?? DBNull.Value) { Direction = direction; SourceColumn = sourceColumn; }

        /// <summary>
        /// With no DbType set, this stub reports Object whatever the Value holds; SqlParameter
        /// infers the type from the Value.
        /// </summary>
        public override DbType DbType { get { return dbType ?? DbType.Object; } set { dbType = value; } }
        public override void ResetDbType() { dbType = null; }
        public override ParameterDirection Direction { get { return direction; } set { direction = value; } }
        public override bool IsNullable { get { return isNullable; } set { isNullable = value; } }
        public override string ParameterName { get { return parameterName; } set { parameterName = value; } }
        public override int Size { get { return size; } set { size = value; } }
        public override string SourceColumn { get { return sourceColumn; } set { sourceColumn = value; } }
        public override bool SourceColumnNullMapping { get { return sourceColumnNullMapping; } set { sourceColumnNullMapping = value; } }
        public override DataRowVersion SourceVersion { get { return sourceVersion; } set { sourceVersion = value; } }
        public override object Value { get { return paraValue; } set { paraValue = value; } }
    }

    public sealed class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return items; } }
        /// <summary>
        /// Add here accepts null and a parameter already held by another collection;
        /// SqlParameterCollection throws for both.
        /// </summary>
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as DbParameter); }
        public override bool Contains(string name) { return IndexOf(name) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as DbParameter); }
        public override int IndexOf(string name) { return items.FindIndex(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase)); }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string name) { items.RemoveAt(Checked(name)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string name) { return items[Checked(name)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string name, DbParameter value) { items[Checked(name)] = value; }

        private int Checked(string name)
        {
            int i = IndexOf(name);
            if (i < 0) throw new IndexOutOfRangeException("No parameter named '" + name + "'.");
            return i;
        }
    }
}
