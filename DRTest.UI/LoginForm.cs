/*
 * Modal login dialog that hashes the typed password with MD5 before calling IMemberBL, then either
 * logs in or registers. A successful login stores the account in MemberID and sets DialogResult to
 * OK, which ends a ShowDialog call, so the caller should read MemberID only after that result.
 * Escape or the cancel button return Cancel and leave MemberID null.
 */
using System;
using System.Windows.Forms;
using DRTest.BLInterface;
using DRTest.Entity;
using ESBasic;
using ESBasic.Security;

namespace DRTest.UI
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginForm : Form
    {
        private IMemberBL memberBL;
        /// <summary>
        /// Stays null until Login returns Succeed.
        /// </summary>
        private string memberID;

        public LoginForm(IMemberBL memberBL)
        {
            InitializeComponent();
            this.memberBL = memberBL;
            // Selects the first level so the register handler never casts -1 to UserLevel; the
            // drop-down list style keeps the user from clearing it again.
            this.comboBox_level.SelectedIndex = 0;
        }

        /// <summary>
        /// 登录成功的会员帐号
        /// </summary>
        public string MemberID
        {
            get { return this.memberID; }
        }

        private void button_login_Click(object sender, EventArgs e)
        {
            // Only the MD5 text of the password is sent; Member.Password holds a salted hash of it.
            LoginResult result = this.memberBL.Login(this.textBox_id.Text, SecurityHelper.MD5String(this.textBox_pwd.Text));
            // Any other result is shown as its enum field text, and the dialog stays open for
            // another try.
            if (result != LoginResult.Succeed)
            {
                MessageBox.Show(EnumDescription.GetFieldText(result));
                return;
            }

            // Taken from the same box that was just verified; setting DialogResult afterwards
            // closes the modal dialog.
            this.memberID = this.textBox_id.Text;
            this.DialogResult = DialogResult.OK;
        }

        private void button_register_Click(object sender, EventArgs e)
        {
            // The level list is in UserLevel's order, whose values run 0, 1, 2.
            RegisterResult result = this.memberBL.Register(this.textBox_id.Text, this.textBox_name.Text, SecurityHelper.MD5String(this.textBox_pwd.Text), (UserLevel)this.comboBox_level.SelectedIndex);
            // Registering does not log in: the result is only shown, and the user must still press
            // login with the same account and password.
            MessageBox.Show(EnumDescription.GetFieldText(result));
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_id = new System.Windows.Forms.TextBox();
            this.textBox_pwd = new System.Windows.Forms.TextBox();
            this.button_login = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_name = new System.Windows.Forms.TextBox();
            this.comboBox_level = new System.Windows.Forms.ComboBox();
            this.button_register = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 23);
            this.label1.Name = "label1";
            this.label1.Text = "会员帐号：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 56);
            this.label2.Name = "label2";
            this.label2.Text = "密    码：";
            // 
            // textBox_id
            // 
            this.textBox_id.Location = new System.Drawing.Point(100, 20);
            this.textBox_id.MaxLength = 20;
            this.textBox_id.Name = "textBox_id";
            this.textBox_id.Size = new System.Drawing.Size(180, 21);
            this.textBox_id.TabIndex = 0;
            // 
            // textBox_pwd
            // 
            this.textBox_pwd.Location = new System.Drawing.Point(100, 53);
            this.textBox_pwd.Name = "textBox_pwd";
            this.textBox_pwd.PasswordChar = '*';
            this.textBox_pwd.Size = new System.Drawing.Size(180, 21);
            this.textBox_pwd.TabIndex = 1;
            // 
            // button_login
            // 
            this.button_login.Location = new System.Drawing.Point(100, 88);
            this.button_login.Name = "button_login";
            this.button_login.Size = new System.Drawing.Size(80, 25);
            this.button_login.TabIndex = 2;
            this.button_login.Text = "登录";
            this.button_login.Click += new System.EventHandler(this.button_login_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(200, 88);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(80, 25);
            this.button_cancel.TabIndex = 3;
            this.button_cancel.Text = "取消";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBox_name);
            this.groupBox1.Controls.Add(this.comboBox_level);
            this.groupBox1.Controls.Add(this.button_register);
            this.groupBox1.Location = new System.Drawing.Point(16, 126);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(280, 120);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.Text = "注册新会员（使用上面的帐号和密码）";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 27);
            this.label3.Name = "label3";
            this.label3.Text = "名    称：";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 57);
            this.label4.Name = "label4";
            this.label4.Text = "会员级别：";
            // 
            // textBox_name
            // 
            this.textBox_name.Location = new System.Drawing.Point(84, 24);
            this.textBox_name.MaxLength = 32;
            this.textBox_name.Name = "textBox_name";
            this.textBox_name.Size = new System.Drawing.Size(180, 21);
            this.textBox_name.TabIndex = 0;
            // 
            // comboBox_level
            // 
            this.comboBox_level.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_level.Items.AddRange(new object[] { "学生", "老师", "行政人员" });
            this.comboBox_level.Location = new System.Drawing.Point(84, 54);
            this.comboBox_level.Name = "comboBox_level";
            this.comboBox_level.Size = new System.Drawing.Size(180, 20);
            this.comboBox_level.TabIndex = 1;
            // 
            // button_register
            // 
            this.button_register.Location = new System.Drawing.Point(184, 86);
            this.button_register.Name = "button_register";
            this.button_register.Size = new System.Drawing.Size(80, 25);
            this.button_register.TabIndex = 2;
            this.button_register.Text = "注册";
            this.button_register.Click += new System.EventHandler(this.button_register_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.button_login;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(312, 262);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_id);
            this.Controls.Add(this.textBox_pwd);
            this.Controls.Add(this.button_login);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "图书借阅 - 登录";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_id;
        private System.Windows.Forms.TextBox textBox_pwd;
        private System.Windows.Forms.Button button_login;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_name;
        private System.Windows.Forms.ComboBox comboBox_level;
        private System.Windows.Forms.Button button_register;
    }
}
