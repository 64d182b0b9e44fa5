/*
 * Lets the user pick the editor font name from the installed families and a size from a list or
 * typed in. The lists are filled before the stored font is shown, and SaveContents builds a new
 * Font from the two boxes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class EditorOptionsPanel : BaseOptionsPanel
	{
		public EditorOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}

		private ComboBox cboFontName;
		private Label lblFontName;
		private Label lblFontSize;
		private ComboBox cboFontSize;

		public override string Text {
			get {
				return "Editor";
			}
		}
		
		public override void LoadContents() {
			this.LoadFonts();

			// Any exception from reading or showing the stored font is swallowed, and the boxes
			// keep their defaults.
			try {
			this.cboFontName.Text = EditorOptions.Font.Name;
			this.cboFontSize.Text = EditorOptions.Font.Size.ToString();
			}
			catch {
			}
		}
		public override void SaveContents() {
			float size;
			// Unparsable text leaves size at 0, so "abc" or an empty box falls back to 10 points.
			// An editable size box also accepts values such as 11.5.
			float.TryParse(this.cboFontSize.Text, out size);
			
			if(size == 0.0f) {
				size = 10.0f;
			}

			EditorOptions.Font = new Font(this.cboFontName.Text, size);
		}

		private void LoadFonts() {
			InstalledFontCollection installedFonts = new InstalledFontCollection();
			FontFamily[] families = installedFonts.Families;
			this.cboFontName.Items.Clear();
      for(int i=0; i<families.Length; i++) {
      	this.cboFontName.Items.Add(families[i].Name);
      }
			installedFonts.Dispose();
			
			this.cboFontSize.Items.Clear();
			for(int i=8; i<=24; i++) {
				this.cboFontSize.Items.Add(i.ToString());
			}
		}

		private void InitializeComponent()
		{
			this.cboFontName = new System.Windows.Forms.ComboBox();
			this.cboFontSize = new System.Windows.Forms.ComboBox();
			this.lblFontName = new System.Windows.Forms.Label();
			this.lblFontSize = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cboFontName
			// 
			this.cboFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFontName.FormattingEnabled = true;
			this.cboFontName.Location = new System.Drawing.Point(20, 30);
			this.cboFontName.Name = "cboFontName";
			this.cboFontName.Size = new System.Drawing.Size(337, 21);
			this.cboFontName.TabIndex = 1;
			// 
			// cboFontSize
			// 
			this.cboFontSize.FormattingEnabled = true;
			this.cboFontSize.Location = new System.Drawing.Point(375, 30);
			this.cboFontSize.Name = "cboFontSize";
			this.cboFontSize.Size = new System.Drawing.Size(79, 21);
			this.cboFontSize.TabIndex = 3;
			// 
			// lblFontName
			// 
			this.lblFontName.AutoSize = true;
			this.lblFontName.Location = new System.Drawing.Point(18, 10);
			this.lblFontName.Name = "lblFontName";
			this.lblFontName.Size = new System.Drawing.Size(29, 13);
			this.lblFontName.TabIndex = 0;
			this.lblFontName.Text = "Font";
			// 
			// lblFontSize
			// 
			this.lblFontSize.AutoSize = true;
			this.lblFontSize.Location = new System.Drawing.Point(373, 10);
			this.lblFontSize.Name = "lblFontSize";
			this.lblFontSize.Size = new System.Drawing.Size(26, 13);
			this.lblFontSize.TabIndex = 2;
			this.lblFontSize.Text = "Size";
			// 
			// EditorOptionsPanel
			// 
			this.Controls.Add(this.lblFontSize);
			this.Controls.Add(this.lblFontName);
			this.Controls.Add(this.cboFontSize);
			this.Controls.Add(this.cboFontName);
			this.Name = "EditorOptionsPanel";
			this.Size = new System.Drawing.Size(480, 320);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
