/*
 * Edits a DataConfiguration through a list of database types and five text boxes. Setting
 * DataConfiguration copies the values into the controls and keeps the object. Reading builds a
 * fresh object from the controls and carries over the command timeout and the schema file name
 * from the kept object. Check validates the fields that the chosen type needs and names the first
 * empty one in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DataRabbit.DBAccessing;

namespace DataRabbit.EntityCreator
{
    /// <summary>
    /// Edits a DataConfiguration.
    /// </summary>
    public class DbConfiguration : UserControl
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBox_dbType;
        private System.Windows.Forms.TextBox textBox_ip;
        private System.Windows.Forms.TextBox textBox_user;
        private System.Windows.Forms.TextBox textBox_password;
        private System.Windows.Forms.TextBox textBox_dbName;
        private System.Windows.Forms.TextBox textBox_dataSource;

        private DataConfiguration dataConfiguration = new DataConfiguration();

        public DbConfiguration()
        {
            InitializeComponent();
            // The list holds the enum member names, so its Text can be set from
            // DataBaseType.ToString and parsed back with Enum.Parse.
            this.comboBox_dbType.Items.AddRange(Enum.GetNames(typeof(DataBaseType)));
            // Shows the default configuration's values in the controls before any caller sets one.
            this.DataConfiguration = this.dataConfiguration;
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox_dbType = new System.Windows.Forms.ComboBox();
            this.textBox_ip = new System.Windows.Forms.TextBox();
            this.textBox_user = new System.Windows.Forms.TextBox();
            this.textBox_password = new System.Windows.Forms.TextBox();
            this.textBox_dbName = new System.Windows.Forms.TextBox();
            this.textBox_dataSource = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Size = new System.Drawing.Size(100, 21);
            this.label1.Text = "数据库类型：";
            this.label2.Location = new System.Drawing.Point(3, 22);
            this.label2.Size = new System.Drawing.Size(100, 21);
            this.label2.Text = "服务器地址：";
            this.label3.Location = new System.Drawing.Point(3, 44);
            this.label3.Size = new System.Drawing.Size(100, 21);
            this.label3.Text = "用户名：";
            this.label4.Location = new System.Drawing.Point(3, 66);
            this.label4.Size = new System.Drawing.Size(100, 21);
            this.label4.Text = "密码：";
            this.label5.Location = new System.Drawing.Point(3, 88);
            this.label5.Size = new System.Drawing.Size(100, 21);
            this.label5.Text = "数据库名称：";
            this.label6.Location = new System.Drawing.Point(3, 110);
            this.label6.Size = new System.Drawing.Size(100, 21);
            this.label6.Text = "DataSource：";
            foreach (System.Windows.Forms.Label label in new System.Windows.Forms.Label[] { this.label1, this.label2, this.label3, this.label4, this.label5, this.label6 })
            {
                label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            }
            // 
            // comboBox_dbType
            // 
            this.comboBox_dbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dbType.Location = new System.Drawing.Point(109, 0);
            this.comboBox_dbType.Name = "comboBox_dbType";
            this.comboBox_dbType.Size = new System.Drawing.Size(230, 20);
            this.comboBox_dbType.TabIndex = 0;
            // 
            // textBoxes
            // 
            this.textBox_ip.Location = new System.Drawing.Point(109, 22);
            this.textBox_ip.Name = "textBox_ip";
            this.textBox_ip.Size = new System.Drawing.Size(230, 21);
            this.textBox_ip.TabIndex = 1;
            this.textBox_user.Location = new System.Drawing.Point(109, 44);
            this.textBox_user.Name = "textBox_user";
            this.textBox_user.Size = new System.Drawing.Size(230, 21);
            this.textBox_user.TabIndex = 2;
            this.textBox_password.Location = new System.Drawing.Point(109, 66);
            this.textBox_password.Name = "textBox_password";
            this.textBox_password.PasswordChar = '*';
            this.textBox_password.Size = new System.Drawing.Size(230, 21);
            this.textBox_password.TabIndex = 3;
            this.textBox_dbName.Location = new System.Drawing.Point(109, 88);
            this.textBox_dbName.Name = "textBox_dbName";
            this.textBox_dbName.Size = new System.Drawing.Size(230, 21);
            this.textBox_dbName.TabIndex = 4;
            this.textBox_dataSource.Location = new System.Drawing.Point(109, 110);
            this.textBox_dataSource.Name = "textBox_dataSource";
            this.textBox_dataSource.Size = new System.Drawing.Size(230, 21);
            this.textBox_dataSource.TabIndex = 5;
            // 
            // DbConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboBox_dbType);
            this.Controls.Add(this.textBox_ip);
            this.Controls.Add(this.textBox_user);
            this.Controls.Add(this.textBox_password);
            this.Controls.Add(this.textBox_dbName);
            this.Controls.Add(this.textBox_dataSource);
            this.Name = "DbConfiguration";
            this.Size = new System.Drawing.Size(355, 155);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The controls show the configuration set here. Reading gives a new configuration built
        /// from the controls, so an editor that gets it back sees a changed value; the settings
        /// without a control come from the one that was set.
        /// </summary>
        [Editor(typeof(DataConfigurationEditor), typeof(UITypeEditor))]
        public DataConfiguration DataConfiguration
        {
            get
            {
                // Enum.Parse throws when nothing is selected, because Text is then empty. The
                // password is kept exactly as typed, while the other fields are trimmed.
                DataConfiguration config = new DataConfiguration((DataBaseType)Enum.Parse(typeof(DataBaseType), this.comboBox_dbType.Text), this.textBox_ip.Text.Trim(),
                    this.textBox_user.Text.Trim(), this.textBox_password.Text, this.textBox_dbName.Text.Trim(), this.textBox_dataSource.Text.Trim());
                config.CommandTimeoutInSecs = this.dataConfiguration.CommandTimeoutInSecs;
                config.DataBaseSchemaFileName = this.dataConfiguration.DataBaseSchemaFileName;
                return config;
            }
            set
            {
                this.dataConfiguration = value;
                // ToString gives the member name, which matches an item added from Enum.GetNames.
                this.comboBox_dbType.Text = value.DataBaseType.ToString();
                this.textBox_ip.Text = value.IP;
                this.textBox_user.Text = value.UserID;
                this.textBox_password.Text = value.Password;
                this.textBox_dbName.Text = value.DataBaseName;
                this.textBox_dataSource.Text = value.DataSource;
            }
        }

        /// <summary>
        /// Oracle is reached through its data source, the other kinds through server address and
        /// database name; every kind needs a user.
        /// </summary>
        public bool Check()
        {
            // Only one field is ever reported. The type-specific checks run first, and the user
            // check runs only when they passed, so a SqlServer entry with both address and user
            // empty names only the server address.
            string missing = null;
            // This compares the list's text rather than a parsed enum, so an empty selection falls
            // into the non-Oracle branch.
            if (this.comboBox_dbType.Text == DataBaseType.Oracle.ToString())
            {
                if (this.textBox_dataSource.Text.Trim() == "")
                {
                    missing = "DataSource";
                }
            }
            else if (this.textBox_ip.Text.Trim() == "")
            {
                missing = "服务器地址";
            }
            else if (this.textBox_dbName.Text.Trim() == "")
            {
                missing = "数据库名称";
            }

            if (missing == null && this.textBox_user.Text.Trim() == "")
            {
                missing = "用户名";
            }

            if (missing != null)
            {
                // The message is shown here, so a caller that gets false only has to keep the form
                // open.
                MessageBox.Show("请填写" + missing + "！");
                return false;
            }

            return true;
        }
    }
}
