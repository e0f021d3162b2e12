using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// Property grid editor for a folder path: a folder browser opened on the current value.
    /// Cancelling keeps the value.
    /// </summary>
    public class FolderEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FolderBrowserDialog Dialog = new FolderBrowserDialog();
            Dialog.SelectedPath = value as string;
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                return Dialog.SelectedPath;
            }
            return value;
        }
    }
}
