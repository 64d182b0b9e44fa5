/*
 * License dialog: Load shows the beta EULA HTML from resources and disables Accept, the checkbox
 * turns Accept on and off, Decline closes with Cancel only after a Yes confirmation, and Accept
 * closes with OK.
 */
using System;
using System.Windows.Forms;
using DbStudio.Properties;

namespace DbStudio.Gui
{
    partial class EulaForm : Form
    {
        public EulaForm()
        {
            InitializeComponent();
        }

        private void EulaForm_Load(object sender, EventArgs e)
        {
            this.Text = String.Format("{0} End User License Agreement", "DbStudio (Beta)");
            
            webEula.DocumentText = Resources.EulaBeta;
            
            // Accept stays off until the box is ticked, and goes off again if it is cleared,
            // through chkAccept_CheckedChanged.
            btnAccept.Enabled = false;
        }

        private void chkAccept_CheckedChanged(object sender, EventArgs e)
        {
            btnAccept.Enabled = chkAccept.Checked;
        }

        private void btnDecline_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("You will not be able to use this software until you accept the License Agreement. Are you sure you want to decline?",
                "DbStudio (Beta)", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
