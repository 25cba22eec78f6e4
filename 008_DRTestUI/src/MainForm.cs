using System;
using System.Windows.Forms;
using DRTest.BLInterface;

namespace DRTest.UI
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public class MainForm : Form
    {
        public MainForm(string memberID, IRentBookBL rentBookBL, IBookBL bookBL, IMemberBL memberBL) { throw new NotImplementedException(); }
    }
}
