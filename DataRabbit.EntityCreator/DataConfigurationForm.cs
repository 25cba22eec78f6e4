/*
 * Shows a DbConfiguration control in a fixed-size dialog with OK and Cancel buttons. The
 * DataConfiguration property passes straight through to the control. OK closes the dialog with
 * DialogResult.OK only when the control's Check passes, and Cancel closes it through the button's
 * own DialogResult.
 */
using System;
using System.Windows.Forms;
using DataRabbit.DBAccessing;

namespace DataRabbit.EntityCreator
{
    /// <summary>
    /// The dialog that DataConfigurationEditor opens.
    /// </summary>
    public class DataConfigurationForm : Form
    {
        private DbConfiguration dbConfiguration1;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_cancel;

        public DataConfigurationForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.dbConfiguration1 = new DataRabbit.EntityCreator.DbConfiguration();
            this.button_ok = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // dbConfiguration1
            // 
            this.dbConfiguration1.Location = new System.Drawing.Point(12, 12);
            this.dbConfiguration1.Name = "dbConfiguration1";
            this.dbConfiguration1.Size = new System.Drawing.Size(355, 155);
            this.dbConfiguration1.TabIndex = 0;
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(206, 175);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(75, 23);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "确定";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(292, 175);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 2;
            this.button_cancel.Text = "取消";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // DataConfigurationForm
            // 
            this.AcceptButton = this.button_ok;
            this.CancelButton = this.button_cancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 210);
            this.Controls.Add(this.dbConfiguration1);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "数据库配置";
            this.ResumeLayout(false);
        }

        public DataConfiguration DataConfiguration
        {
            // Each read returns a new object, which the control builds from its fields.
            get { return this.dbConfiguration1.DataConfiguration; }
            set { this.dbConfiguration1.DataConfiguration = value; }
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            // The dialog stays open while a required field is empty.
            if (this.dbConfiguration1.Check())
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
