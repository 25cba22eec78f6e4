using System;
using System.Windows.Forms;
using DRTest.BLInterface;

namespace DRTest.UI
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginForm : Form
    {
        public LoginForm(IMemberBL memberBL) { throw new NotImplementedException(); }
        public string MemberID { get { throw new NotImplementedException(); } }
    }
}
