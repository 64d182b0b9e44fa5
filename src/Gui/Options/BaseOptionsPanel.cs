using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DbStudio.Gui.Options
{	
	class BaseOptionsPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public BaseOptionsPanel() {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// OptionPanel
			// 
			this.Name = "OptionPanel";
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.Size = new System.Drawing.Size(384, 321);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Declared new rather than overriding Control.Text, so this title is seen only through a
		/// BaseOptionsPanel reference. It defaults to the class name.
		/// </summary>
		public virtual string Text {
			get {
				return this.GetType().Name;
			}
		}
		public virtual System.Drawing.Image Image {
			get {
				return DbStudio.Properties.Resources.Options;
			}
		}

		/// <summary>
		/// The number typed into the box, kept within its limits. Under Mono a first digit typed
		/// after the box was filled doesn't reach Value, so the text is read.
		/// </summary>
		protected static int TypedValue(NumericUpDown box) {
			decimal typed;
			if (decimal.TryParse(box.Text, out typed)) {
				box.Value = System.Math.Max(box.Minimum, System.Math.Min(box.Maximum, typed));
			}
			return (int)box.Value;
		}

		public virtual void SetActive() {
		}
		public virtual void LoadContents() {
		}
		public virtual void SaveContents() {
		}
	}	
}
