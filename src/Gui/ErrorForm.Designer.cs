namespace DbStudio.Gui
{
    partial class ErrorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lvwErrors = new System.Windows.Forms.ListView();
            this.colErrorMessage = new System.Windows.Forms.ColumnHeader();
            this.txtDetails = new System.Windows.Forms.TextBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.colDateTime = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvwErrors
            // 
            this.lvwErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colErrorMessage,
                this.colDateTime});
            this.lvwErrors.Dock = System.Windows.Forms.DockStyle.Left;
            this.lvwErrors.FullRowSelect = true;
            this.lvwErrors.HideSelection = false;
            this.lvwErrors.Location = new System.Drawing.Point(0, 0);
            this.lvwErrors.Name = "lvwErrors";
            this.lvwErrors.Size = new System.Drawing.Size(480, 141);
            this.lvwErrors.TabIndex = 0;
            this.lvwErrors.UseCompatibleStateImageBehavior = false;
            this.lvwErrors.View = System.Windows.Forms.View.Details;
            this.lvwErrors.SelectedIndexChanged += new System.EventHandler(this.lvwErrors_SelectedIndexChanged);
            this.lvwErrors.Resize += new System.EventHandler(this.lvwErrors_Resize);
            // 
            // colErrorMessage
            // 
            this.colErrorMessage.Text = "Message";
            this.colErrorMessage.Width = 300;
            // 
            // txtDetails
            // 
            this.txtDetails.BackColor = System.Drawing.SystemColors.Window;
            this.txtDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDetails.Location = new System.Drawing.Point(480, 0);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.Size = new System.Drawing.Size(224, 141);
            this.txtDetails.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(480, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 141);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // colDateTime
            // 
            this.colDateTime.Text = "Date/Time";
            this.colDateTime.Width = 150;
            // 
            // ErrorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 141);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.lvwErrors);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "ErrorForm";
            this.Text = "Errors";
            this.Resize += new System.EventHandler(this.ErrorForm_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView lvwErrors;
        private System.Windows.Forms.TextBox txtDetails;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ColumnHeader colErrorMessage;
        private System.Windows.Forms.ColumnHeader colDateTime;
    }
}
