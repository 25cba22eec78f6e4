/*
 * Starts the Windows Forms app: builds a SQL Server configuration, shares one initialized
 * transaction scope factory among the member, rent-book and book business objects, then shows a
 * login dialog and runs the main window for the logged-in member.
 */
using System;
using System.Windows.Forms;
using DataRabbit.DBAccessing;
using DataRabbit.DBAccessing.Application;
using DRTest.BL;
using DRTest.BLInterface;
using DataRabbit;

namespace DRTest.UI
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Only the server name comes from app settings.
            DataConfiguration config = new DataConfiguration(DataBaseType.SqlServer, System.Configuration.ConfigurationManager.AppSettings["DataBaseServer"], "sa", "", "TestDB", null);
            TransactionScopeFactory tcf = new TransactionScopeFactory();
            tcf.DataConfiguration = config;
            // Runs after the configuration is assigned and before any business object receives the
            // factory.
            tcf.Initialize();

            IMemberBL memberBL = new MemberBL(tcf);
            IRentBookBL rentBookBL = new RentBookBL(tcf);
            IBookBL bookBL = new BookBL(tcf);
            LoginForm loginForm = new LoginForm(memberBL);
            // Cancelling login ends Main without starting the message loop.
            if (loginForm.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            // The member ID is read only after the dialog closed without Cancel.
            MainForm mainForm = new MainForm(loginForm.MemberID, rentBookBL, bookBL, memberBL);
            Application.Run(mainForm);
        }
    }
}
