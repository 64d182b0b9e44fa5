/*
 * Edits the four code completion switches with check boxes. The constructor must build the
 * controls before LoadContents copies the stored CodeCompletionOptions values into them.
 * SaveContents writes the four check states back to the same options, one for one.
 */
using System.Drawing;
using System.Windows.Forms;

using DbStudio.Core;

namespace DbStudio.Gui.Options
{
	class CodeCompletionOptionsPanel : BaseOptionsPanel
	{
		/// <summary>
		/// LoadContents would hit null check boxes if it ran before InitializeComponent.
		/// </summary>
		public CodeCompletionOptionsPanel() {
			this.InitializeComponent();
			this.LoadContents();
		}

		private CheckBox chkEnableKeywordCompletion;
		private CheckBox chkCompleteWhenTyping;
		private CheckBox chkKeywordsInUppercase;
		private CheckBox chkEnableCodeCompletion;

		public override string Text {
			get {
				return "Code Completion";
			}
		}

		public override void LoadContents() {
			this.chkEnableCodeCompletion.Checked = CodeCompletionOptions.EnableCodeCompletion;
			this.chkEnableKeywordCompletion.Checked = CodeCompletionOptions.EnableKeywordCompletion;
			this.chkCompleteWhenTyping.Checked = CodeCompletionOptions.CompleteWhenTyping;
			this.chkKeywordsInUppercase.Checked = CodeCompletionOptions.KeywordsInUppercase;
		}
		
		public override void SaveContents() {
			CodeCompletionOptions.EnableCodeCompletion = this.chkEnableCodeCompletion.Checked;
			CodeCompletionOptions.EnableKeywordCompletion = this.chkEnableKeywordCompletion.Checked;
			CodeCompletionOptions.CompleteWhenTyping = this.chkCompleteWhenTyping.Checked;
			CodeCompletionOptions.KeywordsInUppercase = this.chkKeywordsInUppercase.Checked;
		}
		
		private void InitializeComponent()
		{
			this.chkEnableCodeCompletion = new System.Windows.Forms.CheckBox();
			this.chkEnableKeywordCompletion = new System.Windows.Forms.CheckBox();
			this.chkCompleteWhenTyping = new System.Windows.Forms.CheckBox();
			this.chkKeywordsInUppercase = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chkEnableCodeCompletion
			// 
			this.chkEnableCodeCompletion.AutoSize = true;
			this.chkEnableCodeCompletion.Location = new System.Drawing.Point(18, 14);
			this.chkEnableCodeCompletion.Name = "chkEnableCodeCompletion";
			this.chkEnableCodeCompletion.Size = new System.Drawing.Size(142, 17);
			this.chkEnableCodeCompletion.TabIndex = 0;
			this.chkEnableCodeCompletion.Text = "Enable Code Completion";
			this.chkEnableCodeCompletion.UseVisualStyleBackColor = true;
			// 
			// chkEnableKeywordCompletion
			// 
			this.chkEnableKeywordCompletion.AutoSize = true;
			this.chkEnableKeywordCompletion.Location = new System.Drawing.Point(18, 37);
			this.chkEnableKeywordCompletion.Name = "chkEnableKeywordCompletion";
			this.chkEnableKeywordCompletion.Size = new System.Drawing.Size(159, 17);
			this.chkEnableKeywordCompletion.TabIndex = 1;
			this.chkEnableKeywordCompletion.Text = "Enable Keyword Completion";
			this.chkEnableKeywordCompletion.UseVisualStyleBackColor = true;
			// 
			// chkCompleteWhenTyping
			// 
			this.chkCompleteWhenTyping.AutoSize = true;
			this.chkCompleteWhenTyping.Location = new System.Drawing.Point(18, 60);
			this.chkCompleteWhenTyping.Name = "chkCompleteWhenTyping";
			this.chkCompleteWhenTyping.Size = new System.Drawing.Size(137, 17);
			this.chkCompleteWhenTyping.TabIndex = 2;
			this.chkCompleteWhenTyping.Text = "Complete When Typing";
			this.chkCompleteWhenTyping.UseVisualStyleBackColor = true;
			// 
			// chkKeywordsInUppercase
			// 
			this.chkKeywordsInUppercase.AutoSize = true;
			this.chkKeywordsInUppercase.Location = new System.Drawing.Point(18, 83);
			this.chkKeywordsInUppercase.Name = "chkKeywordsInUppercase";
			this.chkKeywordsInUppercase.Size = new System.Drawing.Size(145, 17);
			this.chkKeywordsInUppercase.TabIndex = 3;
			this.chkKeywordsInUppercase.Text = "Keywords in UPPERCASE";
			this.chkKeywordsInUppercase.UseVisualStyleBackColor = true;
			// 
			// CodeCompletionOptionsPanel
			// 
			this.Controls.Add(this.chkKeywordsInUppercase);
			this.Controls.Add(this.chkCompleteWhenTyping);
			this.Controls.Add(this.chkEnableKeywordCompletion);
			this.Controls.Add(this.chkEnableCodeCompletion);
			this.Name = "CodeCompletionOptionsPanel";
			this.Size = new System.Drawing.Size(480, 320);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
