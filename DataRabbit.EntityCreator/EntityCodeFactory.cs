/*
 * Generates the C# source of one entity class per table from its DataSchema. CreateFile records
 * the single key column, then WriteHeader, WriteBody and WriteTail append lines in that order to
 * one shared StringBuilder, which is written to the target folder as <table>.cs and then reset.
 * That key drives both the IEntity<T> base in the header and GetPKeyValue in the body, so it must
 * be set before either writer runs. Because the builder and key are instance fields, one factory
 * should build one file at a time.
 */
using System;
using System.Text;

using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.EntityCreator
{
    public class EntityCodeFactory
    {
        /// <summary>
        /// Collects the whole generated file. CreateFile resets it after each write, failed or not.
        /// </summary>
        StringBuilder fileText_strBuilder = new StringBuilder("");

        /// <summary>
        /// Set by CreateFile to the table's only primary-key column, or null when it has none or
        /// several; WriteHeader and WriteBody read it to decide whether the class implements
        /// IEntity&lt;T&gt;.
        /// </summary>
        ColumnSchema uniquePrimaryKey = null;

        private bool generateToString = false;
        /// <summary>
        /// When true, WriteBody appends a ToString override; the form copies its ToString check box
        /// into this before each run.
        /// </summary>
        public bool GenerateToString
        {
            get { return this.generateToString; }
            set { this.generateToString = value; }
        }


        private IDataAccesser dataAccesser;

        /// <summary>
        /// 生成文件
        /// </summary>
        public bool CreateFile( IDataAccesser accesser, string tableName, DataSchema schema, string directoryPath , string namespaceStr )
        {
            this.dataAccesser = accesser;
            // Example: PKeyList {"Id"} selects the Id column; {"OrderId", "LineNo"} or an empty
            // list leaves no single key, so no IEntity<T> is generated.
            if (schema.PKeyList.Count == 1)
            {
                this.uniquePrimaryKey = schema.GetColumnSchema(schema.PKeyList[0]);
            }
            else
            {
                this.uniquePrimaryKey = null;
            }

            // The header opens the namespace and class braces that WriteTail closes, so these
            // three calls must stay in this order.
            this.WriteHeader(namespaceStr, tableName, "");
            this.WriteBody(tableName, schema);
            this.WriteTail();

            // Example: "Out " becomes "Out\" and the file goes to Out\Orders.cs; a path already
            // ending in a backslash is used as given.
            if (!directoryPath.Trim().EndsWith("\\"))
            {
                directoryPath = directoryPath.Trim() + "\\";
            }

            string fileName = directoryPath + tableName + ".cs";
            try
            {
                ESBasic.Helpers.FileHelper.GenerateFile(fileName, this.fileText_strBuilder.ToString());
            }
            finally
            {
                // Reset even when the write throws, so the text is not prepended to the next file.
                this.fileText_strBuilder = new StringBuilder("");
            }

            // A failed write throws rather than returning false, so callers only ever see true.
            return true;
        }


        #region WriteHeader
        /// <summary>
        /// The class is named after the table, so the table name must be a valid C# identifier.
        /// Example: a single int key gives public partial class Orders :
        /// IEntity&lt;System.Int32&gt;, because Type.ToString yields the full type name.
        /// </summary>
        private void WriteHeader(string namespace_str, string class_name, string tableDescription)
        {
	
		    this.AppendText_noSpace("using System;");
		    this.AppendText_noSpace("using System.Collections.Generic;");
		    this.AppendText_noSpace("using DataRabbit;");
		    this.AppendText_noSpace("");
		    this.AppendText_noSpace("namespace " + namespace_str);
		    this.AppendText_noSpace("{");

            string classStr = null;
            this.AppendText("[Serializable]");
            if (this.uniquePrimaryKey != null)
            {
                classStr = string.Format("public partial class {0} : IEntity<{1}>",class_name, this.uniquePrimaryKey.ColumnType.ToString());
            }
            else
            {
                classStr = string.Format("public partial class {0}",class_name);
            }
            this.AppendText(classStr);
            this.AppendText("{");
	
        }

        private void WriteCtor(string tableName, DataSchema schema)
        {
            this.AppendText("    #region Ctor");

            this.AppendText(string.Format("\tpublic {0}() ", tableName));
            this.AppendText("    { }");

            string ctorStr = string.Format("\tpublic {0}(", tableName);
            for (int i = 0; i < schema.ColumnSchemaList.Count; i++)
            {
                ColumnSchema cSchema = schema.ColumnSchemaList[i];

                string typeStr = cSchema.ColumnType.ToString();
                ctorStr += typeStr + " ";
                ctorStr += string.Format("p_{0}", cSchema.ColumnName);

                if (i < schema.ColumnSchemaList.Count - 1)
                {
                    ctorStr += " ,";
                }
            }

            ctorStr += ")";
            this.AppendText(ctorStr);

            this.AppendText("\t{");
            foreach (ColumnSchema cSchema in schema.ColumnSchemaList)
            {
                this.AppendText(string.Format("\t    this.m_{0} = p_{0};", cSchema.ColumnName));
            }
            this.AppendText("\t}");

            this.AppendText("    #endregion");  
        }
        #endregion
        
        /// <summary>
        /// Emits, in order: name constants, one property per column, GetPKeyValue when a single key
        /// exists, and ToString when enabled.
        /// </summary>
        private void WriteBody(string tableName , DataSchema schema)
        {

            this.AppendText("    #region Force Static Check");
            this.AppendText(string.Format("\tpublic const string TableName = \"{0}\" ;", tableName));
            foreach (ColumnSchema cSchema in schema.ColumnSchemaList)
            {
                // Example: column UserName gives public const string _UserName = "UserName" ; so
                // code can refer to the column through a compile-checked constant.
                this.AppendText(string.Format("\tpublic const string _{0} = \"{0}\" ;", cSchema.ColumnName));
            }
            this.AppendText("    #endregion");
            this.AppendText(" ");
            this.AppendText("    #region Property" );
            foreach (ColumnSchema col in schema.ColumnSchemaList)
            {
                this.WriteProperty(tableName, col);
            }
            this.AppendText("    #endregion" );

            if (this.uniquePrimaryKey != null)
            {
                this.WriteIEntity();
            }

            if (this.generateToString)
            {
                this.WriteToString(schema);
            }

        }


        /// <summary>
        /// Dereferences uniquePrimaryKey, so it is called only after WriteBody has checked that it
        /// is set.
        /// </summary>
        private void WriteIEntity()
        {
            this.AppendText(" ");
            this.AppendText("    #region IEntity 成员");

            this.AppendText( string.Format("    public {0} GetPKeyValue()", this.uniquePrimaryKey.ColumnType.ToString()) );
			this.AppendText("    {");
            // The property's name, as WriteProperty writes it: the column name with an upper-cased
            // first letter.
            this.AppendText(string.Format("       return this.{0};", ESBasic.Helpers.StringHelper.UpperFirstChar(this.uniquePrimaryKey.ColumnName)));
			this.AppendText("    }");
			
            this.AppendText("    #endregion");
        }

        /// <summary>
        /// Builds the return expression from the first primary-key column, if any, and the first
        /// column whose upper-cased name contains NAME. Example: key Id and columns Id, UserName
        /// give return this.Id.ToString()  + " " + this.UserName.ToString() ;
        /// </summary>
        private void WriteToString(DataSchema schema)
        {
            this.AppendText("\t");

            string returnStr = "";
            
            string pKeyColName = null;
            if (schema.PrimaryKey.KeyColumnList.Count > 0)
            {
                pKeyColName = schema.PrimaryKey.KeyColumnList[0];
            }
            if (pKeyColName != null)
            {
                returnStr += string.Format("this.{0}.ToString() ", ESBasic.Helpers.StringHelper.UpperFirstChar(pKeyColName));
            }

            foreach (ColumnSchema col in schema.ColumnSchemaList)
            {
                if (col.ColumnName.ToUpper().Contains("NAME"))
                {
                    // The " + " joins it to the key column; with no key it stands alone.
                    returnStr += string.Format(pKeyColName == null ? "this.{0}.ToString()" : " + \" \" + this.{0}.ToString()", ESBasic.Helpers.StringHelper.UpperFirstChar(col.ColumnName));
                    // Only the first matching column is used.
                    break;
                }
            }
            
            returnStr += " ;";
            

            this.AppendText("\t#region ToString ");
            this.AppendText("\tpublic override string ToString()" );
            this.AppendText("\t{" );
            // Only the terminator remains when there is neither a key nor a NAME column, so the
            // object's default text is returned.
            if (returnStr == " ;")
            {
                this.AppendText("\t\treturn base.ToString() ;");
            }
            else
            {
                this.AppendText("\t\treturn " + returnStr);
            }
            this.AppendText("\t}" );
            this.AppendText("\t#endregion");
        }


        /// <summary>
        /// Writes a backing field initialised with the type's default-value string and a get/set
        /// property named with an upper-cased first letter; example: column userName gives
        /// m_UserName and UserName.
        /// </summary>
        private void WriteProperty(string tableName, ColumnSchema col)
        {
            System.Type systype = col.ColumnType;

            //产生code
            string defautValueStr = ESBasic.Helpers.TypeHelper.GetDefaultValueString(systype);

            string typeStr = systype.ToString();

            string colName = col.ColumnName;

            string propUpper = ESBasic.Helpers.StringHelper.UpperFirstChar(colName);
            string filedStr = "m_" + propUpper;

            #region insert the text
            this.AppendText("");

            this.AppendText(string.Format("\t#region {0}",propUpper));
            this.AppendText(string.Format("\tprivate {0} {1} = {2} ; ",typeStr, filedStr, defautValueStr) );
            this.AppendText(string.Format("\tpublic {0} {1}" ,typeStr,propUpper));
            this.AppendText("\t{" );
            this.AppendText("\t\tget");
            this.AppendText("\t\t{" );
            this.AppendText(string.Format("\t\t\treturn this.{0} ;" , filedStr));
            this.AppendText("\t\t}" );
            this.AppendText("\t\tset" );
            this.AppendText("\t\t{" );
            this.AppendText(string.Format("\t\t\tthis.{0} = value ;", filedStr));
            this.AppendText("\t\t}" );
            this.AppendText("\t}" );
            this.AppendText("\t#endregion");
            #endregion
        }

        /// <summary>
        /// Closes the indented class brace, then the namespace brace opened in WriteHeader.
        /// </summary>
        private void WriteTail()
        {
            this.AppendText("}");
            this.AppendText_noSpace("}");
        }

        /// <summary>
        /// Indents class-level lines by one tab inside the namespace, while AppendText_noSpace
        /// writes namespace-level lines unindented; every line ends with a bare \n.
        /// </summary>
        private void AppendText(string line)
        {
            this.fileText_strBuilder.Append("\t" + line);
            this.fileText_strBuilder.Append("\n");
        }
        private void AppendText_noSpace(string line)
        {
            this.fileText_strBuilder.Append(line);
            this.fileText_strBuilder.Append("\n");
        }
    }
}
