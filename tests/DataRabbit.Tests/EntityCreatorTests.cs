/*
 * Builds four tables with different key shapes, runs EntityCodeFactory over every table name that
 * the schema accesser lists, and checks the generated source. The checks read the text of the
 * files and also compile all four files together in memory. A second test captures the full schema
 * to a file and then alters a table. It checks that a factory configured with that file reports
 * the captured columns while a fresh accesser still reads the live catalog.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Relation;
using DataRabbit.DBAccessing.Schema;
using DataRabbit.EntityCreator;
using Microsoft.CSharp;
using Xunit;

namespace DataRabbit.Tests
{
    /// <summary>The entity generator's job (what EntityCreatorForm's button runs) against the stand-in.</summary>
    public class EntityCreatorTests
    {
        private const string DbName = "EntityCreatorTests";
        private readonly string folder;
        private readonly DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, "127.0.0.1", "sa", "", DbName, null);
        private readonly IDataAccesser accesser;

        public EntityCreatorTests()
        {
            // Fresh returns a folder; the generated files go into a subfolder named after the
            // database.
            this.folder = Path.Combine(StandInTestDatabase.Fresh(DbName), DbName);
            Directory.CreateDirectory(this.folder);
            this.accesser = DataAccesserFactory.CreateDataAccesser(this.config, true, null, null);
            IRelationAccesser ra = this.accesser.GetRelationAccesser(null);
            // Gadget has a single identity key, GadgetTag a two-column key, gizmo a lower-case key
            // and memo no key at all.
            ra.DoCommand("create table Gadget(ID int identity(1,1) not null primary key, Name nvarchar(20) not null, Price decimal(10,2) not null, Made datetime not null)");
            ra.DoCommand("create table GadgetTag(GadgetID int not null, Tag nvarchar(20) not null, primary key (GadgetID, Tag))");
            // Lower-case columns become upper-cased properties; a table without a key still gets its name column in ToString.
            ra.DoCommand("create table gizmo(id int not null primary key, gizmoName nvarchar(20) null)");
            ra.DoCommand("create table memo(memoName nvarchar(20) null)");
        }

        // Writes the files as EntityCreatorForm.button1_Click does, output folder given without a
        // trailing separator.
        private void Generate(EntityCodeFactory codeFactory)
        {
            IDataSchemaAccesser schemaAccesser = this.accesser.GetDataSchemaAccesser(null);
            foreach (string table in schemaAccesser.GetTableNames())
            {
                // The folder is passed without a trailing separator, so CreateFile must add the
                // separator itself for Read to find the file.
                codeFactory.CreateFile(this.accesser, table, schemaAccesser.GetDataSchema(table), this.folder, "Gen.Entities");
            }
        }

        private string Read(string table)
        {
            // The path is joined with a backslash because each file is expected at
            // <folder>\<table>.cs.
            return File.ReadAllText(this.folder + "\\" + table + ".cs");
        }

        [Fact]
        public void CreateFile_WritesOneCompilableClassPerTable_WithIEntityOnlyForASingleKey()
        {
            EntityCodeFactory codeFactory = new EntityCodeFactory();
            codeFactory.GenerateToString = true;
            this.Generate(codeFactory);

            string gadget = this.Read("Gadget");
            string tag = this.Read("GadgetTag");
            Assert.Contains("namespace Gen.Entities", gadget);
            Assert.Contains("public partial class Gadget : IEntity<System.Int32>", gadget);
            Assert.Contains("public System.Decimal Price", gadget);
            // The expected text matches byte for byte, including the doubled spaces. The ToString
            // is built from the ID and the Name column.
            Assert.Contains("return this.ID.ToString()  + \" \" + this.Name.ToString() ;", gadget);
            // The "\n" right after the class name shows that GadgetTag has no base list, because
            // its key has two columns.
            Assert.Contains("public partial class GadgetTag\n", tag);
            Assert.DoesNotContain("GetPKeyValue", tag);

            // All four files go into one compilation against System.dll and the assembly that
            // defines IEntity<>. A clash between the generated classes would therefore also show
            // up as an error.
            CompilerParameters options = new CompilerParameters(new string[] { "System.dll", typeof(IEntity<>).Assembly.Location });
            options.GenerateInMemory = true;
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, gadget, tag, this.Read("gizmo"), this.Read("memo"));
            Assert.Empty(results.Errors);

            // Without the box ticked the class keeps the base ToString.
            this.Generate(new EntityCodeFactory());
            Assert.DoesNotContain("ToString", this.Read("Gadget"));
        }

        [Fact]
        public void SchemaFile_ServesTheFactoryInsteadOfTheCatalog()
        {
            // EntityCreatorForm writes <DataBaseName>_Schema.dat; the factory reads the named file
            // from the program's folder.
            DataBaseSchema schema = this.accesser.GetDataSchemaAccesser(null).GetCompleteDataBaseSchema();
            string fileName = DbName + "_Schema.dat";
            string path = StandInTestDatabase.WriteSchemaFile(fileName, schema);
            try
            {
                // The schema was captured before this alter, so the file still lists Gadget's four
                // columns (ID, Name, Price, Made), while the live table now has five.
                this.accesser.GetRelationAccesser(null).DoCommand("alter table Gadget add Note nvarchar(20) null");

                DataConfiguration withFile = new DataConfiguration(DataBaseType.SqlServer, "127.0.0.1", "sa", "", DbName, null);
                withFile.DataBaseSchemaFileName = fileName;
                TransactionScopeFactory factory = new TransactionScopeFactory(withFile);
                factory.Initialize();
                using (TransactionScope scope = factory.NewTransactionScope())
                {
                    Assert.Equal(4, scope.NewDataSchemaAccesser().GetDataSchema("Gadget").ColumnSchemaList.Count);
                }
                Assert.Equal(5, DataAccesserFactory.CreateDataAccesser(this.config, true, null, null).GetDataSchemaAccesser(null).GetDataSchema("Gadget").ColumnSchemaList.Count);
            }
            finally
            {
                // The file is deleted in a finally block so that a failed assert does not leave it
                // behind for other tests.
                File.Delete(path);
            }
        }
    }
}
