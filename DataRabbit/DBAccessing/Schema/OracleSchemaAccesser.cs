/*
 * Reads and creates Oracle table schemas using the current user's data dictionary views.
 * DoGetDataSchema queries columns, column comments, primary key constraints and their columns, and
 * foreign key constraints. It also fetches an empty table for .NET column types, then merges
 * everything per column into a DataSchema. CreateTable goes the other way: it builds one CREATE
 * TABLE statement from a DataSchema, then adds a sequence and trigger for each auto-increment
 * column. Table names are embedded exactly as given.
 */
namespace DataRabbit.DBAccessing.Schema
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using ESBasic.Helpers;
    using DataRabbit.DBAccessing.Core;

    public class OracleSchemaAccesser : BaseSchemaAccesser
    {
        public OracleSchemaAccesser(IDataElementFactory factory, IDbTransaction trans) : base (factory,trans)
        {


        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null stays null,
        /// and string.Format renders it as empty.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public override DataSchema DoGetDataSchema(string table)
        {
            DataSchema result = new DataSchema();

            DataSet ds = this.commandExcuter.DoQuery(string.Format("select * from user_tab_columns where table_name= '{0}'", EscapeSqlLiteral(table)));
            // Column order and .NET types come from this empty result, not from the dictionary
            // rows.
            DataTable colums = this.commandExcuter.GetEmptyTable(table);


            DataSet comment = this.commandExcuter.DoQuery(string.Format("select * from user_COL_comments where table_name = '{0}'", EscapeSqlLiteral(table)));

            DataSet ppkeys = this.commandExcuter.DoQuery(string.Format("SELECT * FROM user_constraints WHERE CONSTRAINT_TYPE='P' and table_name='{0}'", EscapeSqlLiteral(table)));

            string sql = string.Format(@"select * from all_cons_columns where table_name = '{0}' ", EscapeSqlLiteral(table));
            // With no primary key constraint, "1=0" makes the column query return no rows, so no
            // column is marked as a key.
            if (ppkeys.Tables[0].Rows.Count == 0)
            {
                sql = string.Format(@"select * from all_cons_columns where table_name = '{0}' and 1=0", EscapeSqlLiteral(table));
            }          
            // Example: constraints A and B append " and ( CONSTRAINT_NAME = 'A' or CONSTRAINT_NAME
            // = 'B')". The parentheses keep the ORs from escaping the table filter.
            for (int i = 0; i < ppkeys.Tables[0].Rows.Count; i++)
            {
                if (i == 0)
                {
                    sql = sql + " and ( ";
                }
                sql = sql + string.Format("CONSTRAINT_NAME = '{0}'", EscapeSqlLiteral(ppkeys.Tables[0].Rows[i]["CONSTRAINT_NAME"].ToString()));
                if (i < ppkeys.Tables[0].Rows.Count - 1)
                {
                    sql = sql + " or ";
                }
                else
                {
                    sql = sql + ")";
                }

            }

            DataSet pkeys = this.commandExcuter.DoQuery(sql);

            DataSet fkeys=this.commandExcuter.DoQuery(string.Format("SELECT * FROM user_constraints WHERE CONSTRAINT_TYPE='R' and table_name='{0}'", EscapeSqlLiteral(table)));//获取外键信息
            if(fkeys.Tables[0].Rows.Count!=0)
            {
                string sql2=string.Format(@"select * from all_cons_columns where table_name = '{0}' ", EscapeSqlLiteral(table));
                // sql3 has no other condition, so it is just the OR-joined names and needs no
                // parentheses.
                string sql3="select * from all_cons_columns where ";
                for (int i = 0; i < fkeys.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        sql2 = sql2 + " and ( ";
                    }
                    sql2 = sql2 + string.Format("CONSTRAINT_NAME = '{0}'", EscapeSqlLiteral(fkeys.Tables[0].Rows[i][1].ToString()));
                    // sql2 collects the columns of this table's own foreign key constraints. sql3
                    // collects columns of the constraints those keys point to, named by positional
                    // index 6.
                    sql3 = sql3 + string.Format("CONSTRAINT_NAME = '{0}'", EscapeSqlLiteral(fkeys.Tables[0].Rows[i][6].ToString()));
                    if (i < fkeys.Tables[0].Rows.Count - 1)
                    {
                        sql2 = sql2 + " or ";
                        sql3 = sql3 + " or ";
                    }
                    else
                    {
                        sql2 = sql2 + ")";
                    }

                }
                DataSet info1 = this.commandExcuter.DoQuery(sql2);
                DataSet info2 = this.commandExcuter.DoQuery(sql3);

                // For each child column row, the matching constraint row is found, then the first
                // column row of the constraint it refers to. Select(...)[0] throws if either
                // lookup finds nothing.
                for (int i = 0; i < info1.Tables[0].Rows.Count; i++)
                {
                    DataRow fkey = fkeys.Tables[0].Select(string.Format("CONSTRAINT_NAME = '{0}'", EscapeSqlLiteral(info1.Tables[0].Rows[i][1].ToString())))[0];
                    DataRow parent = info2.Tables[0].Select(string.Format("CONSTRAINT_NAME = '{0}'", EscapeSqlLiteral(fkey[6].ToString())))[0];
                    ForeignKey foreignkey = new ForeignKey();
                    foreignkey.Name = info1.Tables[0].Rows[i][3].ToString();
                    foreignkey.ParentPKey = parent[3].ToString();
                    foreignkey.ParentTable = parent[2].ToString();
                    result.AddForeignKey(foreignkey);
                }
            }

            for (int i = 0; i < colums.Columns.Count; i++)
            {
                ColumnSchema column = new ColumnSchema();
                column.ColumnType = colums.Columns[i].DataType;
                // ConvertToPrecisionType reads dictionary row i, so the i-th row of
                // user_tab_columns is taken to describe the i-th column of the empty table.
                if (column.ColumnType == typeof(System.Decimal))
                {
                    column.ColumnType = ConvertToPrecisionType(i, table);
                }
                column.ColumnName = colums.Columns[i].ColumnName;
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    if (column.ColumnName == ds.Tables[0].Rows[j]["COLUMN_NAME"].ToString())
                    {
                        // Only runs for a column with a name match. Columns without a dictionary
                        // row keep the ColumnSchema defaults for MaxLength and AllowNull.
                        column.MaxLength = int.Parse(ds.Tables[0].Rows[j]["DATA_LENGTH"].ToString());
                        // A NULLABLE value other than "Y" or "N" leaves AllowNull at its default.
                        if (ds.Tables[0].Rows[j]["NULLABLE"].ToString() == "Y")
                        {
                            column.AllowNull = true;
                        }
                        else if (ds.Tables[0].Rows[j]["NULLABLE"].ToString() == "N")
                        {
                            column.AllowNull = false;
                        }
                        break;
                    }
                }//获得字段的类型以及长度和是否允许为空的信息
                for (int j = 0; j < comment.Tables[0].Rows.Count; j++)
                {
                    if (column.ColumnName == comment.Tables[0].Rows[j]["COLUMN_NAME"].ToString())
                    {
                        column.Comment = comment.Tables[0].Rows[j]["COMMENTS"].ToString();
                        break;
                    }
                }//获得字段的备注信息
                // Set to false first, then switched on only by a name match among the primary key
                // column rows.
                column.IsPrimaryKey = false;
                for (int j = 0; j < pkeys.Tables[0].Rows.Count; j++)
                {
                    if (column.ColumnName == pkeys.Tables[0].Rows[j]["COLUMN_NAME"].ToString())
                    {
                        column.IsPrimaryKey=true;
                        break;
                    }

                }
                result.AddColumnSchema(column);
            }
            return result;
        }//获得表的DataSchema
        /// <summary>
        /// Runs the column query again for every decimal column. Example: values "1" and "0" at
        /// positions 6 and 7 give bool, "10" and "0" give int, and "10" and "2" give decimal. Any
        /// type other than NUMBER stays decimal.
        /// </summary>
        private Type ConvertToPrecisionType(int i,string table)
        {
            DataSet ds = this.commandExcuter.DoQuery(string.Format("select * from user_tab_columns where table_name= '{0}'", EscapeSqlLiteral(table)));

            if (ds.Tables[0].Rows[i][2].ToString() == "NUMBER")
            {
                if (ds.Tables[0].Rows[i][6].ToString() == "1" && ds.Tables[0].Rows[i][7].ToString() == "0")
                {
                    return typeof(bool);
                }
                else if (ds.Tables[0].Rows[i][7].ToString() == "0")
                {
                    return typeof(int);
                }
                else
                {
                    return typeof(decimal);
                }
            }
            else
            {
                return typeof(decimal);
            }
        }//转换numeric类型的数据

        public override void CreateTable(string table, DataSchema schema, bool createFKey )
        {
            // Table and column names are concatenated as-is, so they must already be valid
            // identifiers.
            string sql = "create table "+table+"(";
            foreach (ColumnSchema column in schema.ColumnSchemaList)
            {
                sql = sql + column.ColumnName + " ";
                sql = sql + this.dataElementFactory.ConvertToLocalDbTypeString(column.ColumnType);
                if (column.ColumnType == typeof(bool))
                {
                    sql = sql + string.Format("(1)");
                }
                // Types that are not fixed-length get their length appended; for example,
                // MaxLength 50 adds "(50)" after the type name.
                if (!TypeHelper.IsFixLength(column.ColumnType))
                {
                    sql = sql + string.Format("({0})",column.MaxLength);
                }
                if (!column.AllowNull)
                {
                    sql = sql + " not null";
                }
                sql = sql + ",";
            }
            string str = null;
            foreach (ColumnSchema column in schema.ColumnSchemaList)
            {
                if (column.IsPrimaryKey)
                {
                    if (str == null)
                    {
                        str = column.ColumnName;
                    }
                    else
                    {
                        str = str + string.Format(" ,{0}", column.ColumnName);
                    }
                }
            }
            // With no key column, the trailing comma is trimmed. Otherwise the constraint follows
            // that comma; keys Id and Code on table T give "CONSTRAINT PK_T PRIMARY KEY(Id
            // ,Code)".
            sql = str == null ? sql.TrimEnd(',') : sql + string.Format("CONSTRAINT PK_{0} PRIMARY KEY({1})",table, str);//关于主键的语句
            if(createFKey)
            {
                for (int i = 0; i < schema.ForeignKeyList.Count; i++)
                {
                    ForeignKey fk = schema.ForeignKeyList[i];
                    // One clause per ForeignKey, using its column name, parent table and parent
                    // key.
                    sql = sql + string.Format(",FOREIGN KEY ({0}) REFERENCES {1}({2})", fk.Name, fk.ParentTable, fk.ParentPKey);
                }
            }
            sql = sql + ")";                                            //关于外键的语句
            this.commandExcuter.DoCommand(sql);



            //创建表的触发器来自动增加
            foreach (ColumnSchema column in schema.ColumnSchemaList)
            {
                // Runs only after the table exists, because the trigger names it. Table "emp" with
                // column "id" gives SEQ_EMP_ID and TRG_EMP_ID. The sequence uses plain CREATE, so
                // it fails if that name already exists, while the trigger uses create or replace.
                if(column.AutoIncreased)
                {
                    string sequenceName = "SEQ_" + table.ToUpper() + "_" + column.ColumnName.ToUpper();
                    string createSequence = string.Format(@"CREATE SEQUENCE {0} INCREMENT BY 1 START " + //定义序列
                        @" WITH 1 MAXVALUE 1.0E28 MINVALUE 1 NOCYCLE CACHE 20 NOORDER",sequenceName);
                    string triggerName = "TRG_" + table.ToUpper() + "_" + column.ColumnName.ToUpper();
                    string createTrigger=string.Format(
                        @"create or replace trigger {0} before insert on {1} for each row " +
                        @"begin select {2}.nextval into :new.{3} from dual; end; ",triggerName,table,sequenceName,column.ColumnName);
                    // The sequence is created first so the trigger body's nextval reference can
                    // resolve.
                    this.commandExcuter.DoCommand(createSequence);
                    this.commandExcuter.DoCommand(createTrigger);
                }
            }

        }

        public override IList<string> GetTableNames()
        {
            // Lists only tables owned by the current user.
            string cmdString = "select TABLE_NAME from USER_TABLES";
            DataSet ds = this.commandExcuter.DoQuery(cmdString);
            IList<string> tables = new List<string>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                tables.Add(dr[0].ToString());
            }
            return tables;
        }

        public override IList<string> GetViews()
        {
            DataSet ds = this.commandExcuter.DoQuery("select * from USER_VIEWS");
            IList<string> tables = new List<string>();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                tables.Add(ds.Tables[0].Rows[i][0].ToString());
            }
            return tables;
        }

        public override IList<string> GetTriggers(string table)
        {
            // Loads all of the user's triggers and keeps those whose positional column 5 equals
            // table in an exact, case-sensitive comparison.
            DataSet ds = this.commandExcuter.DoQuery("select * from USER_TRIGGERS");
            IList<string> tables = new List<string>();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i][5].ToString() == table)
                {
                    tables.Add(ds.Tables[0].Rows[i][0].ToString());
                }
            }
            return tables;
        }
    }
}
