/*
 * Edits the command timeout and two startup and tree options. The constructor builds the controls
 * and then loads the stored ConnectionOptions. SaveContents reads the timeout through TypedValue,
 * so text typed into the box is used even if Value has not caught up.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class ConnectionOptionsPanel : BaseOptionsPanel
	{
		public ConnectionOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}

		private Label lblCommandTimeout;
		private CheckBox chkRetainServerTreeState;
		private CheckBox chkConnectAllAtStartup;
		private NumericUpDown numCommandTimeout;

		public override string Text {
			get {
				return "Connection";
			}
		}

		public override void LoadContents() {
			// The stored timeout must lie within the box's range of 0 to 36000, which
			// NumericUpDown enforces when Value is set.
			this.numCommandTimeout.Value = ConnectionOptions.CommandTimeout;
			this.chkRetainServerTreeState.Checked = ConnectionOptions.RetainServerTreeState;
			this.chkConnectAllAtStartup.Checked = ConnectionOptions.ConnectAllAtStartup;
		}
		
		public override void SaveContents() {
			ConnectionOptions.CommandTimeout = TypedValue(this.numCommandTimeout);
			ConnectionOptions.RetainServerTreeState = this.chkRetainServerTreeState.Checked;
			ConnectionOptions.ConnectAllAtStartup = this.chkConnectAllAtStartup.Checked;
		}
		
		private void InitializeComponent()
		{
			this.lblCommandTimeout = new System.Windows.Forms.Label();
			this.numCommandTimeout = new System.Windows.Forms.NumericUpDown();
			this.chkRetainServerTreeState = new System.Windows.Forms.CheckBox();
			this.chkConnectAllAtStartup = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numCommandTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// lblCommandTimeout
			// 
			this.lblCommandTimeout.AutoSize = true;
			this.lblCommandTimeout.Location = new System.Drawing.Point(14, 13);
			this.lblCommandTimeout.Name = "lblCommandTimeout";
			this.lblCommandTimeout.Size = new System.Drawing.Size(293, 13);
			this.lblCommandTimeout.TabIndex = 0;
			this.lblCommandTimeout.Text = "Command &Timeout                       seconds (0 = wait forever)";
			// 
			// numCommandTimeout
			// 
			this.numCommandTimeout.Location = new System.Drawing.Point(115, 11);
			this.numCommandTimeout.Maximum = new decimal(new int[] {
			36000,
			0,
			0,
			0});
			this.numCommandTimeout.Name = "numCommandTimeout";
			this.numCommandTimeout.Size = new System.Drawing.Size(51, 21);
			this.numCommandTimeout.TabIndex = 1;
			// 
			// chkRetainServerTreeState
			// 
			this.chkRetainServerTreeState.AutoSize = true;
			this.chkRetainServerTreeState.Location = new System.Drawing.Point(17, 79);
			this.chkRetainServerTreeState.Name = "chkRetainServerTreeState";
			this.chkRetainServerTreeState.Size = new System.Drawing.Size(146, 17);
			this.chkRetainServerTreeState.TabIndex = 2;
			this.chkRetainServerTreeState.Text = "Retain Server Tree State";
			this.chkRetainServerTreeState.UseVisualStyleBackColor = true;
			// 
			// chkConnectAllAtStartup
			// 
			this.chkConnectAllAtStartup.AutoSize = true;
			this.chkConnectAllAtStartup.Location = new System.Drawing.Point(17, 56);
			this.chkConnectAllAtStartup.Name = "chkConnectAllAtStartup";
			this.chkConnectAllAtStartup.Size = new System.Drawing.Size(300, 17);
			this.chkConnectAllAtStartup.TabIndex = 3;
			this.chkConnectAllAtStartup.Text = "Automatically connect to all saved connections at startup";
			this.chkConnectAllAtStartup.UseVisualStyleBackColor = true;
			// 
			// ConnectionOptionsPanel
			// 
			this.Controls.Add(this.chkConnectAllAtStartup);
			this.Controls.Add(this.chkRetainServerTreeState);
			this.Controls.Add(this.numCommandTimeout);
			this.Controls.Add(this.lblCommandTimeout);
			this.Name = "ConnectionOptionsPanel";
			this.Size = new System.Drawing.Size(480, 320);
			((System.ComponentModel.ISupportInitialize)(this.numCommandTimeout)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
