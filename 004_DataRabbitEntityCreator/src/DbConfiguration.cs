using System;
using System.Windows.Forms;
using DataRabbit.DBAccessing;

namespace DataRabbit.EntityCreator
{
    /// <summary>
    /// Edits a DataConfiguration.
    /// </summary>
    public class DbConfiguration : UserControl
    {
        public DataConfiguration DataConfiguration { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool Check() { throw new NotImplementedException(); }
    }
}
