/*
 * Edits the theme name and the ask-before-closing switch. LoadContents fills the theme list before
 * it applies the stored values, and SaveContents stores the selected theme's text and the check
 * state.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class GeneralOptionsPanel : BaseOptionsPanel
	{
		public GeneralOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}
		
		private Label lblTheme;
		private ComboBox cboTheme;
		private Label lblRequiresRestart;
		private CheckBox chkAskBeforeClosing;

		public override string Text {
			get {
				return "General";
			}
		}

		public override void LoadContents() {
			// The list must be filled first, because the theme box is a drop-down list and can
			// only show one of its items.
			this.InitializeList();
			this.chkAskBeforeClosing.Checked = GeneralOptions.AskBeforeClosing;
			this.cboTheme.Text = GeneralOptions.ThemeName;
		}
		private void InitializeList() {
			this.cboTheme.Items.Clear();
			this.cboTheme.Items.AddRange(new string[] {"VS 2005", "VS 2012 (Light)", "VS 2012 (Dark)", "VS 2012 (Blue)",
				"VS 2013 (Light)", "VS 2013 (Dark)", "VS 2013 (Blue)", "VS 2015 (Light)", "VS 2015 (Dark)", "VS 2015 (Blue)"});
			// Selecting the first theme gives the box a selection before the stored ThemeName is
			// applied.
			cboTheme.SelectedIndex = 0;
		}

		public override void SaveContents() {
			GeneralOptions.AskBeforeClosing = this.chkAskBeforeClosing.Checked;
			GeneralOptions.ThemeName = this.cboTheme.Text;
		}

		private void InitializeComponent()
		{
			this.chkAskBeforeClosing = new System.Windows.Forms.CheckBox();
			this.lblTheme = new System.Windows.Forms.Label();
			this.cboTheme = new System.Windows.Forms.ComboBox();
			this.lblRequiresRestart = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// chkAskBeforeClosing
			// 
			this.chkAskBeforeClosing.AutoSize = true;
			this.chkAskBeforeClosing.Location = new System.Drawing.Point(16, 58);
			this.chkAskBeforeClosing.Name = "chkAskBeforeClosing";
			this.chkAskBeforeClosing.Size = new System.Drawing.Size(159, 17);
			this.chkAskBeforeClosing.TabIndex = 0;
			this.chkAskBeforeClosing.Text = "Ask before closing DbStudio";
			this.chkAskBeforeClosing.UseVisualStyleBackColor = true;
			// 
			// lblTheme
			// 
			this.lblTheme.AutoSize = true;
			this.lblTheme.Location = new System.Drawing.Point(16, 15);
			this.lblTheme.Name = "lblTheme";
			this.lblTheme.Size = new System.Drawing.Size(39, 13);
			this.lblTheme.TabIndex = 1;
			this.lblTheme.Text = "Theme";
			// 
			// cboTheme
			// 
			this.cboTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTheme.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.cboTheme.FormattingEnabled = true;
			this.cboTheme.Location = new System.Drawing.Point(68, 15);
			this.cboTheme.Name = "cboTheme";
			this.cboTheme.Size = new System.Drawing.Size(121, 21);
			this.cboTheme.TabIndex = 2;
			// 
			// lblRequiresRestart
			// 
			this.lblRequiresRestart.AutoSize = true;
			this.lblRequiresRestart.Location = new System.Drawing.Point(198, 15);
			this.lblRequiresRestart.Name = "lblRequiresRestart";
			this.lblRequiresRestart.Size = new System.Drawing.Size(93, 13);
			this.lblRequiresRestart.TabIndex = 3;
			this.lblRequiresRestart.Text = "(Requires restart)";
			// 
			// GeneralOptionsPanel
			// 
			this.Controls.Add(this.lblRequiresRestart);
			this.Controls.Add(this.cboTheme);
			this.Controls.Add(this.lblTheme);
			this.Controls.Add(this.chkAskBeforeClosing);
			this.Name = "GeneralOptionsPanel";
			this.Size = new System.Drawing.Size(480, 320);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
