/*
 * Edits the single option that limits the file browser to fixed drives, loading it into a check
 * box at construction and writing it back in SaveContents.
 */
using System.Drawing;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class FileBrowserOptionsPanel : BaseOptionsPanel
	{
		public FileBrowserOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}
		
		private CheckBox chkShowFixedDrivesOnly;

		public override string Text {
			get {
				return "File Browser";
			}
		}

		public override void LoadContents() {
			this.chkShowFixedDrivesOnly.Checked = FileBrowserOptions.ShowFixedDrivesOnly;
		}

		public override void SaveContents() {
			FileBrowserOptions.ShowFixedDrivesOnly = this.chkShowFixedDrivesOnly.Checked;
		}

		private void InitializeComponent()
		{
			this.chkShowFixedDrivesOnly = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkShowFixedDrivesOnly
			// 
			this.chkShowFixedDrivesOnly.AutoSize = true;
			this.chkShowFixedDrivesOnly.Location = new System.Drawing.Point(18, 14);
			this.chkShowFixedDrivesOnly.Name = "chkShowFixedDrivesOnly";
			this.chkShowFixedDrivesOnly.Size = new System.Drawing.Size(141, 17);
			this.chkShowFixedDrivesOnly.TabIndex = 0;
			this.chkShowFixedDrivesOnly.Text = "Show &Fixed Drives Only";
			this.chkShowFixedDrivesOnly.UseVisualStyleBackColor = true;
			// 
			// FileBrowserOptionsPanel
			// 
			this.Controls.Add(this.chkShowFixedDrivesOnly);
			this.Name = "FileBrowserOptionsPanel";
			this.Size = new System.Drawing.Size(480, 320);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
