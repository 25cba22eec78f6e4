/*
 * A window that generates entity source files for every table of a configured database:
 * button1_Click validates the settings in the embedded DbConfiguration control, creates a data
 * accesser, reads all table names and hands each table's schema to one shared EntityCodeFactory,
 * advancing the progress bar per table. When the outline check box is set it also serializes the
 * complete database schema to a .dat file in the same folder. button2 picks the output folder, and
 * checkBox2 shows a usage notice when it becomes checked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using DataRabbit.DBAccessing.Core;
using DataRabbit.DBAccessing.Schema;

namespace DataRabbit.EntityCreator
{
    public class EntityCreatorForm : System.Windows.Forms.Form
    {

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;

        private System.Windows.Forms.TextBox textBox_folder;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_namespace;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One factory serves every table and every click; its ToString option is overwritten from
        /// checkBox1 at the start of each run.
        /// </summary>
        private EntityCodeFactory entityCodeFactory = new EntityCodeFactory();
        private DbConfiguration dbConfiguration1;
       


        protected override void Dispose(bool disposing)
        {
            if (disposing && ( null != components ))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityCreatorForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox_folder = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_namespace = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.dbConfiguration1 = new DataRabbit.EntityCreator.DbConfiguration();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dbConfiguration1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(367, 179);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "数据库地址";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 252);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(80, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "生成Entity";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(12, 222);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(80, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "选择目录";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox_folder
            // 
            this.textBox_folder.Location = new System.Drawing.Point(106, 222);
            this.textBox_folder.Name = "textBox_folder";
            this.textBox_folder.Size = new System.Drawing.Size(195, 21);
            this.textBox_folder.TabIndex = 3;
            this.textBox_folder.Text = "E:\\Entity\\";
            // 
            // progressBar1
            // 
            this.progressBar1.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.progressBar1.Location = new System.Drawing.Point(106, 252);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(258, 23);
            this.progressBar1.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(33, 194);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 21);
            this.label1.TabIndex = 5;
            this.label1.Text = "命名空间：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBox_namespace
            // 
            this.textBox_namespace.Location = new System.Drawing.Point(106, 196);
            this.textBox_namespace.Name = "textBox_namespace";
            this.textBox_namespace.Size = new System.Drawing.Size(195, 21);
            this.textBox_namespace.TabIndex = 6;
            this.textBox_namespace.Text = "Server";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(307, 201);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(72, 16);
            this.checkBox1.TabIndex = 7;
            this.checkBox1.Text = "ToString";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(307, 230);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(72, 16);
            this.checkBox2.TabIndex = 8;
            this.checkBox2.Text = "大纲文件";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // dbConfiguration1
            // 
            this.dbConfiguration1.DataConfiguration = ((DataRabbit.DBAccessing.DataConfiguration)(resources.GetObject("dbConfiguration1.DataConfiguration")));
            this.dbConfiguration1.Location = new System.Drawing.Point(6, 18);
            this.dbConfiguration1.Name = "dbConfiguration1";
            this.dbConfiguration1.Size = new System.Drawing.Size(355, 155);
            this.dbConfiguration1.TabIndex = 0;
            // 
            // EntityCreatorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 290);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.textBox_namespace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.textBox_folder);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "EntityCreatorForm";
            this.Text = "数据实体生成器2.0";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        public EntityCreatorForm()
        {
            //初始化
            InitializeComponent();		
        }


        private void button1_Click(object sender, System.EventArgs e)
        {
            if (!this.dbConfiguration1.Check())
            {
                return;
            }

            try
            {
                this.entityCodeFactory.GenerateToString = this.checkBox1.Checked;
                IDataAccesser accesser = DataAccesserFactory.CreateDataAccesser(this.dbConfiguration1.DataConfiguration , true , null, null);
                IList<string> tableNames = accesser.GetDataSchemaAccesser(null).GetTableNames();
                // Example: 12 tables set Maximum to 12 and Value steps 1 to 12 as files are
                // written; the finally block resets it to 0 whether the run succeeds or fails.
                this.progressBar1.Maximum = tableNames.Count;
                int index = 0;
                foreach (string tableName in tableNames)
                {
                    DataSchema schema = accesser.GetDataSchemaAccesser(null).GetDataSchema(tableName);
                    // Both text boxes are trimmed; CreateFile adds a trailing backslash to the
                    // folder when it lacks one.
                    this.entityCodeFactory.CreateFile(accesser, tableName, schema, this.textBox_folder.Text.Trim(), this.textBox_namespace.Text.Trim());

                    this.progressBar1.Value = ++index;
                }

                if (this.checkBox2.Checked)
                {
                    DataBaseSchema dataBaseSchema = accesser.GetDataSchemaAccesser(null).GetCompleteDataBaseSchema();
                    // The file is named after the configured database, for example
                    // Shop_Schema.dat, and holds the serialized complete schema.
                    string schemaPath = this.textBox_folder.Text.Trim() + "\\" + this.dbConfiguration1.DataConfiguration.DataBaseName + "_Schema.dat";
                    ESBasic.Helpers.FileHelper.WriteBuffToFile(ESBasic.Helpers.SerializeHelper.SerializeObject(dataBaseSchema), schemaPath);
                }

                MessageBox.Show("生成Entity完成！");

            }
            catch (Exception ee)
            {
                // Any exception stops the loop at that table; files already written stay on disk
                // and the message shows only the exception text.
                MessageBox.Show("生成Entity失败！" + ee.Message);
            }
            finally
            {
                this.progressBar1.Value = 0;
            }
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                this.textBox_folder.Text = fbd.SelectedPath;
            }
        }


        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox2.Checked)
            {
                string message = "    生成的大纲文件[DataBaseName]_Schema.dat，可以配置到DataConfiguration对象的DataBaseSchemaFileName属性上，";
                message += "这样DataRabbit框架会在启动时从该文件预读取大纲，如此将不再需要访问系统表。\n\n";
                message += "    但是要特别注意：当使用了[DataBaseName]_Schema.dat后，每次修改DB时，必须重新生成该文件，以确保文件中记录的大纲数据与真实的数据库完全一致！否则，可能会引发不可预知的异常！";
                MessageBox.Show(message);
            }
        }

        
    }
}
