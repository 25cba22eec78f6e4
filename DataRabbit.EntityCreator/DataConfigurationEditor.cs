/*
 * Lets a property grid edit a DataConfiguration value in a modal dialog: GetEditStyle reports the
 * modal style, and EditValue gets the Windows Forms editor service, preloads a
 * DataConfigurationForm with the current value and returns the form's configuration only when the
 * user confirms with OK.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using DataRabbit.DBAccessing;


namespace DataRabbit.EntityCreator
{
    public class DataConfigurationEditor :UITypeEditor
    {
        public DataConfigurationEditor()
        {
            
        }

        /// <summary>
        /// Need to indicate how to paint the object
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {    
            IWindowsFormsEditorService editService =(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        
            //如果无法获取，则不进行绘画
            if(editService != null)
            {
                using (DataConfigurationForm popForm = new DataConfigurationForm())
                {
                    if (value != null)
                    {
                        popForm.DataConfiguration = (DataConfiguration)value;
                    }

                    if (popForm.ShowDialog() == DialogResult.OK)
                    {
                        return popForm.DataConfiguration;
                    }
                }
            }

            // Cancel, a closed dialog or a missing editor service all end here, returning the
            // incoming value so the property stays unchanged.
            return value;
        }

        
    }
}
