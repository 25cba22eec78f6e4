/*
 * Starts the entity creator desktop program. It turns on visual styles and then runs
 * EntityCreatorForm as the main window until that form closes.
 */
using System;
using System.Windows.Forms;

namespace DataRabbit.EntityCreator
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new EntityCreatorForm());
        }
    }
}
