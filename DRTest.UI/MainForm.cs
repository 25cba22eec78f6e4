/*
 * Main window for a logged-in member, with tabs for books, the member's own rent records and
 * administration. Each button handler makes one call into the injected business-logic interfaces
 * and either binds the result to a grid or list or shows a message. The member ID given to the
 * constructor stays fixed for the form's life and is used only for renting and for the personal
 * record query; admin actions do not use it. The book grid is filled once during construction, so
 * a row can be rented before any button is pressed.
 */
using System;
using System.Windows.Forms;
using DRTest.BLInterface;
using DRTest.Entity;
using ESBasic;

namespace DRTest.UI
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public class MainForm : Form
    {
        private string memberID;
        private IRentBookBL rentBookBL;
        private IBookBL bookBL;
        private IMemberBL memberBL;

        public MainForm(string memberID, IRentBookBL rentBookBL, IBookBL bookBL, IMemberBL memberBL)
        {
            InitializeComponent();
            this.memberID = memberID;
            this.rentBookBL = rentBookBL;
            this.bookBL = bookBL;
            this.memberBL = memberBL;
            // Starts the admin level list at its first entry so the cast in
            // button_changeState_Click never sees -1.
            this.comboBox_level.SelectedIndex = 0;
            this.Text = "图书借阅 - 当前会员：" + memberID;
            this.dataGridView_book.DataSource = this.bookBL.GetBookList();
        }

        #region 图书
        private void button_bookList_Click(object sender, EventArgs e)
        {
            this.dataGridView_book.DataSource = this.bookBL.GetBookList();
        }

        private void button_expensive_Click(object sender, EventArgs e)
        {
            Book book = this.bookBL.GetExpensiveBook();
            // The book's name, author and price fill placeholders 0, 1 and 2, and the price is
            // formatted with the current culture.
            MessageBox.Show(string.Format("最贵的图书：{0}（{1}），价格：{2}", book.Name, book.Author, book.Price));
        }

        private void button_press_Click(object sender, EventArgs e)
        {
            this.listBox_press.DataSource = this.bookBL.GetPressList();
        }

        private void button_rent_Click(object sender, EventArgs e)
        {
            // With no current row, meaning an empty grid or no selection, the handler returns
            // without calling RentBook.
            if (this.dataGridView_book.CurrentRow == null)
            {
                return;
            }

            // The grid is bound to the list from GetBookList, so DataBoundItem is that Book object
            // itself; full-row single selection makes this the one highlighted book.
            Book book = (Book)this.dataGridView_book.CurrentRow.DataBoundItem;
            RentBookResult result = this.rentBookBL.RentBook(this.memberID, book.ID);
            MessageBox.Show(EnumDescription.GetFieldText(result));
        }
        #endregion

        #region 借书记录
        private void button_myRecords_Click(object sender, EventArgs e)
        {
            // The check box chooses returned or unreturned records for this member, and each click
            // queries again.
            this.dataGridView_myRecords.DataSource = this.rentBookBL.GetRentRecordList(this.memberID, this.checkBox_returned.Checked);
        }
        #endregion

        #region 管理
        private void button_todayMembers_Click(object sender, EventArgs e)
        {
            this.dataGridView_admin.DataSource = this.rentBookBL.GetMemberListWhoRentBookToday();
        }

        private void button_page_Click(object sender, EventArgs e)
        {
            // Page size comes from a box with minimum 1 and default 10, and page index from a box
            // with minimum 0; both are capped at the NumericUpDown default of 100. For example,
            // size 10 and index 2 request the third page.
            this.dataGridView_admin.DataSource = this.rentBookBL.GetPage(this.checkBox_pageReturned.Checked, (int)this.numericUpDown_pageSize.Value, (int)this.numericUpDown_pageIndex.Value);
        }

        private void button_delete_Click(object sender, EventArgs e)
        {
            // The days box ranges from 0 to 3650 and defaults to 30; the confirmation appears as
            // soon as the call returns.
            this.rentBookBL.DeleteReturnedRecord((int)this.numericUpDown_days.Value);
            MessageBox.Show("已删除。");
        }

        private void button_changeState_Click(object sender, EventArgs e)
        {
            // The level list is in UserLevel's order, whose values run 0, 1, 2.
            this.memberBL.ChangeState((UserLevel)this.comboBox_level.SelectedIndex, this.checkBox_enabled.Checked);
            MessageBox.Show("会员状态已更新。");
        }
        #endregion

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

        /// <summary>
        /// Every grid has AllowUserToAddRows off, so no placeholder new row exists whose
        /// DataBoundItem would not be a bound item.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage_book = new System.Windows.Forms.TabPage();
            this.tabPage_record = new System.Windows.Forms.TabPage();
            this.tabPage_admin = new System.Windows.Forms.TabPage();
            this.button_bookList = new System.Windows.Forms.Button();
            this.button_expensive = new System.Windows.Forms.Button();
            this.button_press = new System.Windows.Forms.Button();
            this.button_rent = new System.Windows.Forms.Button();
            this.dataGridView_book = new System.Windows.Forms.DataGridView();
            this.listBox_press = new System.Windows.Forms.ListBox();
            this.checkBox_returned = new System.Windows.Forms.CheckBox();
            this.button_myRecords = new System.Windows.Forms.Button();
            this.dataGridView_myRecords = new System.Windows.Forms.DataGridView();
            this.button_todayMembers = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDown_pageSize = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown_pageIndex = new System.Windows.Forms.NumericUpDown();
            this.checkBox_pageReturned = new System.Windows.Forms.CheckBox();
            this.button_page = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDown_days = new System.Windows.Forms.NumericUpDown();
            this.button_delete = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_level = new System.Windows.Forms.ComboBox();
            this.checkBox_enabled = new System.Windows.Forms.CheckBox();
            this.button_changeState = new System.Windows.Forms.Button();
            this.dataGridView_admin = new System.Windows.Forms.DataGridView();
            this.tabControl1.SuspendLayout();
            this.tabPage_book.SuspendLayout();
            this.tabPage_record.SuspendLayout();
            this.tabPage_admin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_book)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_myRecords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_pageSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_pageIndex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_days)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_admin)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage_book);
            this.tabControl1.Controls.Add(this.tabPage_record);
            this.tabControl1.Controls.Add(this.tabPage_admin);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage_book
            // 
            this.tabPage_book.Controls.Add(this.button_bookList);
            this.tabPage_book.Controls.Add(this.button_expensive);
            this.tabPage_book.Controls.Add(this.button_press);
            this.tabPage_book.Controls.Add(this.button_rent);
            this.tabPage_book.Controls.Add(this.dataGridView_book);
            this.tabPage_book.Controls.Add(this.listBox_press);
            this.tabPage_book.Name = "tabPage_book";
            this.tabPage_book.Text = "图书";
            // 
            // button_bookList
            // 
            this.button_bookList.Location = new System.Drawing.Point(8, 8);
            this.button_bookList.Name = "button_bookList";
            this.button_bookList.Size = new System.Drawing.Size(100, 25);
            this.button_bookList.TabIndex = 0;
            this.button_bookList.Text = "图书列表";
            this.button_bookList.Click += new System.EventHandler(this.button_bookList_Click);
            // 
            // button_expensive
            // 
            this.button_expensive.Location = new System.Drawing.Point(116, 8);
            this.button_expensive.Name = "button_expensive";
            this.button_expensive.Size = new System.Drawing.Size(100, 25);
            this.button_expensive.TabIndex = 1;
            this.button_expensive.Text = "最贵的图书";
            this.button_expensive.Click += new System.EventHandler(this.button_expensive_Click);
            // 
            // button_press
            // 
            this.button_press.Location = new System.Drawing.Point(224, 8);
            this.button_press.Name = "button_press";
            this.button_press.Size = new System.Drawing.Size(100, 25);
            this.button_press.TabIndex = 2;
            this.button_press.Text = "出版社列表";
            this.button_press.Click += new System.EventHandler(this.button_press_Click);
            // 
            // button_rent
            // 
            this.button_rent.Location = new System.Drawing.Point(332, 8);
            this.button_rent.Name = "button_rent";
            this.button_rent.Size = new System.Drawing.Size(120, 25);
            this.button_rent.TabIndex = 3;
            this.button_rent.Text = "借阅选中的图书";
            this.button_rent.Click += new System.EventHandler(this.button_rent_Click);
            // 
            // dataGridView_book
            // 
            this.dataGridView_book.AllowUserToAddRows = false;
            this.dataGridView_book.Location = new System.Drawing.Point(8, 40);
            this.dataGridView_book.MultiSelect = false;
            this.dataGridView_book.Name = "dataGridView_book";
            this.dataGridView_book.ReadOnly = true;
            this.dataGridView_book.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_book.Size = new System.Drawing.Size(560, 370);
            this.dataGridView_book.TabIndex = 4;
            // 
            // listBox_press
            // 
            this.listBox_press.Location = new System.Drawing.Point(576, 40);
            this.listBox_press.Name = "listBox_press";
            this.listBox_press.Size = new System.Drawing.Size(170, 370);
            this.listBox_press.TabIndex = 5;
            // 
            // tabPage_record
            // 
            this.tabPage_record.Controls.Add(this.checkBox_returned);
            this.tabPage_record.Controls.Add(this.button_myRecords);
            this.tabPage_record.Controls.Add(this.dataGridView_myRecords);
            this.tabPage_record.Name = "tabPage_record";
            this.tabPage_record.Text = "我的借书记录";
            // 
            // checkBox_returned
            // 
            this.checkBox_returned.AutoSize = true;
            this.checkBox_returned.Location = new System.Drawing.Point(8, 12);
            this.checkBox_returned.Name = "checkBox_returned";
            this.checkBox_returned.TabIndex = 0;
            this.checkBox_returned.Text = "已归还";
            // 
            // button_myRecords
            // 
            this.button_myRecords.Location = new System.Drawing.Point(100, 8);
            this.button_myRecords.Name = "button_myRecords";
            this.button_myRecords.Size = new System.Drawing.Size(100, 25);
            this.button_myRecords.TabIndex = 1;
            this.button_myRecords.Text = "查询";
            this.button_myRecords.Click += new System.EventHandler(this.button_myRecords_Click);
            // 
            // dataGridView_myRecords
            // 
            this.dataGridView_myRecords.AllowUserToAddRows = false;
            this.dataGridView_myRecords.Location = new System.Drawing.Point(8, 40);
            this.dataGridView_myRecords.Name = "dataGridView_myRecords";
            this.dataGridView_myRecords.ReadOnly = true;
            this.dataGridView_myRecords.Size = new System.Drawing.Size(738, 370);
            this.dataGridView_myRecords.TabIndex = 2;
            // 
            // tabPage_admin
            // 
            this.tabPage_admin.Controls.Add(this.button_todayMembers);
            this.tabPage_admin.Controls.Add(this.label1);
            this.tabPage_admin.Controls.Add(this.numericUpDown_pageSize);
            this.tabPage_admin.Controls.Add(this.label2);
            this.tabPage_admin.Controls.Add(this.numericUpDown_pageIndex);
            this.tabPage_admin.Controls.Add(this.checkBox_pageReturned);
            this.tabPage_admin.Controls.Add(this.button_page);
            this.tabPage_admin.Controls.Add(this.label3);
            this.tabPage_admin.Controls.Add(this.numericUpDown_days);
            this.tabPage_admin.Controls.Add(this.button_delete);
            this.tabPage_admin.Controls.Add(this.label4);
            this.tabPage_admin.Controls.Add(this.comboBox_level);
            this.tabPage_admin.Controls.Add(this.checkBox_enabled);
            this.tabPage_admin.Controls.Add(this.button_changeState);
            this.tabPage_admin.Controls.Add(this.dataGridView_admin);
            this.tabPage_admin.Name = "tabPage_admin";
            this.tabPage_admin.Text = "管理";
            // 
            // button_todayMembers
            // 
            this.button_todayMembers.Location = new System.Drawing.Point(8, 8);
            this.button_todayMembers.Name = "button_todayMembers";
            this.button_todayMembers.Size = new System.Drawing.Size(140, 25);
            this.button_todayMembers.TabIndex = 0;
            this.button_todayMembers.Text = "今天借书的会员";
            this.button_todayMembers.Click += new System.EventHandler(this.button_todayMembers_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 46);
            this.label1.Name = "label1";
            this.label1.Text = "每页记录数：";
            // 
            // numericUpDown_pageSize
            // 
            this.numericUpDown_pageSize.Location = new System.Drawing.Point(92, 42);
            this.numericUpDown_pageSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_pageSize.Name = "numericUpDown_pageSize";
            this.numericUpDown_pageSize.Size = new System.Drawing.Size(60, 21);
            this.numericUpDown_pageSize.TabIndex = 1;
            this.numericUpDown_pageSize.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(164, 46);
            this.label2.Name = "label2";
            this.label2.Text = "页号(从0开始)：";
            // 
            // numericUpDown_pageIndex
            // 
            this.numericUpDown_pageIndex.Location = new System.Drawing.Point(268, 42);
            this.numericUpDown_pageIndex.Name = "numericUpDown_pageIndex";
            this.numericUpDown_pageIndex.Size = new System.Drawing.Size(60, 21);
            this.numericUpDown_pageIndex.TabIndex = 2;
            // 
            // checkBox_pageReturned
            // 
            this.checkBox_pageReturned.AutoSize = true;
            this.checkBox_pageReturned.Location = new System.Drawing.Point(340, 44);
            this.checkBox_pageReturned.Name = "checkBox_pageReturned";
            this.checkBox_pageReturned.TabIndex = 3;
            this.checkBox_pageReturned.Text = "已归还";
            // 
            // button_page
            // 
            this.button_page.Location = new System.Drawing.Point(420, 40);
            this.button_page.Name = "button_page";
            this.button_page.Size = new System.Drawing.Size(120, 25);
            this.button_page.TabIndex = 4;
            this.button_page.Text = "分页查看借书记录";
            this.button_page.Click += new System.EventHandler(this.button_page_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 80);
            this.label3.Name = "label3";
            this.label3.Text = "删除多少天前已归还的记录：";
            // 
            // numericUpDown_days
            // 
            this.numericUpDown_days.Location = new System.Drawing.Point(180, 76);
            this.numericUpDown_days.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
            this.numericUpDown_days.Name = "numericUpDown_days";
            this.numericUpDown_days.Size = new System.Drawing.Size(60, 21);
            this.numericUpDown_days.TabIndex = 5;
            this.numericUpDown_days.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // button_delete
            // 
            this.button_delete.Location = new System.Drawing.Point(252, 74);
            this.button_delete.Name = "button_delete";
            this.button_delete.Size = new System.Drawing.Size(80, 25);
            this.button_delete.TabIndex = 6;
            this.button_delete.Text = "删除";
            this.button_delete.Click += new System.EventHandler(this.button_delete_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 114);
            this.label4.Name = "label4";
            this.label4.Text = "会员级别：";
            // 
            // comboBox_level
            // 
            this.comboBox_level.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_level.Items.AddRange(new object[] { "学生", "老师", "行政人员" });
            this.comboBox_level.Location = new System.Drawing.Point(80, 110);
            this.comboBox_level.Name = "comboBox_level";
            this.comboBox_level.Size = new System.Drawing.Size(100, 20);
            this.comboBox_level.TabIndex = 7;
            // 
            // checkBox_enabled
            // 
            this.checkBox_enabled.AutoSize = true;
            this.checkBox_enabled.Checked = true;
            this.checkBox_enabled.Location = new System.Drawing.Point(192, 112);
            this.checkBox_enabled.Name = "checkBox_enabled";
            this.checkBox_enabled.TabIndex = 8;
            this.checkBox_enabled.Text = "可用";
            // 
            // button_changeState
            // 
            this.button_changeState.Location = new System.Drawing.Point(252, 108);
            this.button_changeState.Name = "button_changeState";
            this.button_changeState.Size = new System.Drawing.Size(120, 25);
            this.button_changeState.TabIndex = 9;
            this.button_changeState.Text = "设置该级别会员状态";
            this.button_changeState.Click += new System.EventHandler(this.button_changeState_Click);
            // 
            // dataGridView_admin
            // 
            this.dataGridView_admin.AllowUserToAddRows = false;
            this.dataGridView_admin.Location = new System.Drawing.Point(8, 144);
            this.dataGridView_admin.Name = "dataGridView_admin";
            this.dataGridView_admin.ReadOnly = true;
            this.dataGridView_admin.Size = new System.Drawing.Size(738, 266);
            this.dataGridView_admin.TabIndex = 10;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(762, 446);
            this.Controls.Add(this.tabControl1);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.tabControl1.ResumeLayout(false);
            this.tabPage_book.ResumeLayout(false);
            this.tabPage_record.ResumeLayout(false);
            this.tabPage_record.PerformLayout();
            this.tabPage_admin.ResumeLayout(false);
            this.tabPage_admin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_book)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_myRecords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_pageSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_pageIndex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_days)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_admin)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage_book;
        private System.Windows.Forms.TabPage tabPage_record;
        private System.Windows.Forms.TabPage tabPage_admin;
        private System.Windows.Forms.Button button_bookList;
        private System.Windows.Forms.Button button_expensive;
        private System.Windows.Forms.Button button_press;
        private System.Windows.Forms.Button button_rent;
        private System.Windows.Forms.DataGridView dataGridView_book;
        private System.Windows.Forms.ListBox listBox_press;
        private System.Windows.Forms.CheckBox checkBox_returned;
        private System.Windows.Forms.Button button_myRecords;
        private System.Windows.Forms.DataGridView dataGridView_myRecords;
        private System.Windows.Forms.Button button_todayMembers;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDown_pageSize;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDown_pageIndex;
        private System.Windows.Forms.CheckBox checkBox_pageReturned;
        private System.Windows.Forms.Button button_page;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown_days;
        private System.Windows.Forms.Button button_delete;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_level;
        private System.Windows.Forms.CheckBox checkBox_enabled;
        private System.Windows.Forms.Button button_changeState;
        private System.Windows.Forms.DataGridView dataGridView_admin;
    }
}
