/*
 * Checks, without a database, how PrimaryKey parses a key string and builds a WHERE clause. It
 * also checks how filter trees and In filters become parameterised SQL and which properties
 * DataSchemaHelper turns into columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.ORM;
using DataRabbit.DBAccessing.Schema;
using DRTest.Entity;
using Xunit;

namespace DataRabbit.Tests
{
    /// <summary>The joined parts' own rules that need no database.</summary>
    public class JoinTests
    {
        [Fact]
        public void PrimaryKey_ParsesDropsBlanksAndRepeats_AndQuotesTheWhereValues()
        {
            // The blank entry and the repeated ID are dropped, which leaves two columns, so the
            // key counts as a union key.
            PrimaryKey key = PrimaryKey.ParsePrimaryKeyString("ID,,NAME,ID");
            Assert.Equal(new[] { "ID", "NAME" }, key.KeyColumnList);
            Assert.True(key.IsUnionPKey);

            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NAME", typeof(string));
            DataRow row = table.Rows.Add(7, "a'b");
            Assert.Equal("ID,NAME", key.GetPKeyString());
            Assert.Equal("7,a'b", key.GetPKeyValueString(row));
            // Every value is quoted, the int included, and the apostrophe in a'b is doubled to
            // a''b.
            Assert.Equal("Where ID='7' and NAME='a''b'", key.GetWhereString(row));
        }

        [Fact]
        public void AgileFilterTree_ReplacesKeysAndLogic_WithUniqueParameters()
        {
            IDictionary<string, Filter> mapping = new Dictionary<string, Filter>();
            mapping.Add("&1", new Filter("Age", 3, ComparisonOperators.Greater));
            mapping.Add("&2", new Filter("Name", "a%", ComparisonOperators.Like));
            AgileFilterTree tree = new AgileFilterTree("&1 && &2", mapping);

            IDictionary<Filter, string> paraNames = new Dictionary<Filter, string>();
            // The parameter names join the column name with the running index: Age gets 3 and Name
            // gets 4. The index ends at 5, and paraNames maps each Filter to the name it was
            // given.
            int index = 3;
            string expression = tree.GetBooleanExpression(new SqlElementFactory("", 30, null), ref paraNames, ref index);

            Assert.Equal("([Age]>@Age3)  and  ([Name] like @Name4)", expression);
            Assert.Equal(5, index);
            Assert.Equal("Age3", paraNames[mapping["&1"]]);

            // "&1" is part of "&10": each key keeps its own condition.
            mapping.Clear();
            for (int i = 1; i <= 10; i++)
            {
                mapping.Add("&" + i, new Filter("C" + i, i));
            }
            index = 0;
            expression = new AgileFilterTree("&1 || &10", mapping).GetBooleanExpression(new SqlElementFactory("", 30, null), ref paraNames, ref index);
            // Going by these names, &10 took index 0 (C10 + 0 = C100) before &1 took index 1 (C1 +
            // 1 = C11).
            Assert.Equal("([C1]=@C11)  or  ([C10]=@C100)", expression);
        }

        [Fact]
        public void InFilter_TakesOneParameterAnItem_AndAnEmptyListMatchesNothing()
        {
            SqlElementFactory factory = new SqlElementFactory("", 30, null);
            // Each item gets the base name, an underscore and its position. An empty list gives
            // 1=0, which matches no row.
            Assert.Equal("[ID] in (@ID0_0,@ID0_1)", new Filter("ID", new List<string> { "a", "b" }, ComparisonOperators.In).GetBooleanExpression(factory, "ID0"));
            Assert.Equal("1=0", new Filter("ID", new List<string>(), ComparisonOperators.In).GetBooleanExpression(factory, "ID0"));
        }

        [Fact]
        public void DistillSchema_TakesSimplePropertiesOfTheEntity_EnumsAsInt()
        {
            // Tags, a List<string>, is skipped. The enum Level becomes an int column, and the
            // byte[] Photo is the only blob column.
            DataSchema schema = DataSchemaHelper.DistillSchema(typeof(LevelHolder));
            Assert.Equal(new[] { "ID", "Level", "Photo" }, new List<ColumnSchema>(schema.ColumnSchemaList).ConvertAll(c => c.ColumnName));
            Assert.Equal(typeof(int), schema.GetColumnSchema("Level").ColumnType);
            Assert.Equal(new[] { "Photo" }, schema.BlobColumnList);
        }

        /// <summary>
        /// Holds one property of each kind that DistillSchema treats differently: a string, an
        /// enum, a byte array and a generic list.
        /// </summary>
        public class LevelHolder
        {
            private string id;
            public string ID { get { return this.id; } set { this.id = value; } }
            private UserLevel level;
            public UserLevel Level { get { return this.level; } set { this.level = value; } }
            private byte[] photo;
            public byte[] Photo { get { return this.photo; } set { this.photo = value; } }
            private List<string> tags;
            public List<string> Tags { get { return this.tags; } set { this.tags = value; } }
        }
    }
}
