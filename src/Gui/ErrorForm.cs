/*
 * Dockable error pane: AddError appends a row of exception message and local time, a selected
 * row's message fills the read-only details box, and resizing keeps the list at two thirds of the
 * form width.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DbStudio.Gui
{
    public partial class ErrorForm : DockContent
    {
        public ErrorForm()
        {
            InitializeComponent();
        }

        internal void AddError(Exception ex)
        {
            lvwErrors.Items.Add(new ListViewItem(new string[] {
				ex.Message,
				DateTime.Now.ToString()			
			}));
        }

        private void lvwErrors_Resize(object sender, EventArgs e)
        {
            try
            {
                // E.g. a 480-wide list minus the 150-wide date column and 32 gives a 298-wide
                // message column.
                this.colErrorMessage.Width = this.lvwErrors.Width - this.colDateTime.Width - 32;
            }
            catch { }
        }

        private void lvwErrors_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvwErrors.SelectedItems.Count == 0)
            {
                this.txtDetails.Clear();
                return;
            }
            this.txtDetails.Text = this.lvwErrors.SelectedItems[0].Text;
        }

        private void ErrorForm_Resize(object sender, EventArgs e)
        {
            try
            {
                this.lvwErrors.Width = (this.Width * 66) / 100;
            }
            catch { }
        }
    }
}
