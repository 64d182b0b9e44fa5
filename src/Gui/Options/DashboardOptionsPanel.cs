/*
 * Edits the dashboard preview row count and the object definition switch. Values are loaded from
 * DashboardOptions at construction and written back by SaveContents.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class DashboardOptionsPanel : BaseOptionsPanel
	{
		public DashboardOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}
		
		private Label lblPreviewRows;
		private CheckBox chkShowDefinition;
		private NumericUpDown numPreviewRows;

		public override string Text {
			get {
				return "Dashboard";
			}
		}

		public override void LoadContents() {
			// Value must lie between 1 and 10000, the box's limits. TypedValue clamps typed text
			// to the same range, so 0 is saved as 1.
			this.numPreviewRows.Value = DashboardOptions.PreviewRows;
			this.chkShowDefinition.Checked = DashboardOptions.ShowObjectDefinition;
		}

		public override void SaveContents() {
			DashboardOptions.PreviewRows = TypedValue(this.numPreviewRows);
			DashboardOptions.ShowObjectDefinition = this.chkShowDefinition.Checked;
		}
		
		private void InitializeComponent()
		{
			this.numPreviewRows = new System.Windows.Forms.NumericUpDown();
			this.lblPreviewRows = new System.Windows.Forms.Label();
			this.chkShowDefinition = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numPreviewRows)).BeginInit();
			this.SuspendLayout();
			// 
			// numPreviewRows
			// 
			this.numPreviewRows.Location = new System.Drawing.Point(105, 53);
			this.numPreviewRows.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numPreviewRows.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numPreviewRows.Name = "numPreviewRows";
			this.numPreviewRows.Size = new System.Drawing.Size(58, 21);
			this.numPreviewRows.TabIndex = 2;
			this.numPreviewRows.Value = new decimal(new int[] {
			100,
			0,
			0,
			0});
			// 
			// lblPreviewRows
			// 
			this.lblPreviewRows.AutoSize = true;
			this.lblPreviewRows.Location = new System.Drawing.Point(12, 53);
			this.lblPreviewRows.Name = "lblPreviewRows";
			this.lblPreviewRows.Size = new System.Drawing.Size(74, 13);
			this.lblPreviewRows.TabIndex = 1;
			this.lblPreviewRows.Text = "Preview Rows";
			// 
			// chkShowDefinition
			// 
			this.chkShowDefinition.AutoSize = true;
			this.chkShowDefinition.Location = new System.Drawing.Point(12, 16);
			this.chkShowDefinition.Name = "chkShowDefinition";
			this.chkShowDefinition.Size = new System.Drawing.Size(135, 17);
			this.chkShowDefinition.TabIndex = 0;
			this.chkShowDefinition.Text = "Show Object Definition";
			this.chkShowDefinition.UseVisualStyleBackColor = true;
			// 
			// DashboardOptionsPanel
			// 
			this.Controls.Add(this.chkShowDefinition);
			this.Controls.Add(this.lblPreviewRows);
			this.Controls.Add(this.numPreviewRows);
			this.Name = "DashboardOptionsPanel";
			((System.ComponentModel.ISupportInitialize)(this.numPreviewRows)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
