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
        public DataConfiguration DataConfiguration { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }
}
