/*
 * Shows an HTML dashboard for one server object in a dockable pane. InspectObject stores the
 * target and runs InspectObjectInternal on the UI thread. InspectObjectInternal clears the view
 * when the pane is hidden or the server is not connected. Otherwise it asks the server's provider
 * for the dashboard HTML and loads it, falling back to a temp file. Each finished load applies the
 * zoom chosen in the combo box; that zoom is saved in DashboardOptions and restored on Load. The
 * tab menu either hides the pane or raises CloseAllButThis for a listener to handle.
 */
using DbStudio.Core;
using DbStudio.Data;
using System;
using System.IO;
using System.Windows.Forms;

namespace DbStudio
{
    internal class DashboardForm : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        #region Private Constant & Variable Members

        /// <summary>
        /// Value compared with DocumentText right after the HTML is assigned, to tell whether the
        /// assignment was applied.
        /// </summary>
        private const string DEFAULT_DOCTEXT = "<HTML></HTML>\0";
        /// <summary>
        /// Kept between calls so the refresh button can rebuild the same object's dashboard.
        /// </summary>
        private IServerChild _objectToInspect = null;
        /// <summary>
        /// Null until the first temp-file fallback; afterwards it holds the newest temp page, which
        /// the next fallback deletes.
        /// </summary>
        private string _tempFilePath = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ContextMenuStrip cmsTab;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllButThisToolStripMenuItem;
        private System.Windows.Forms.WebBrowser webDashboard;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ComboBox cboZoom;

        #endregion

        #region Constructors/Destructors

        public DashboardForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Delegates & Events

        /// <summary>
        /// Raised through OnCloseAllButThis from the tab context menu, with this form in the event
        /// arguments.
        /// </summary>
        internal delegate void CloseAllEventHandler(object sender, CloseAllEventArgs e);

        internal event CloseAllEventHandler CloseAllButThis;

        /// <summary>
        /// Parameterless because the target is already stored in _objectToInspect before the call
        /// is marshalled.
        /// </summary>
        private delegate void InspectCallback();

        #endregion

        #region Form Events

        private void DashboardForm_Load(object sender, EventArgs e)
        {
            InitializeControls();
            // Restores the saved zoom as combo text, such as 150 becoming "150%".
            cboZoom.Text = string.Format("{0}%", DashboardOptions.ZoomLevel);
        }

        #endregion

        #region Private Methods

        private void InitializeControls()
        {
            // Closing only hides the pane, so the same instance keeps serving later InspectObject
            // calls; a hidden pane shows empty content.
            this.HideOnClose = true;
            this.TabPageContextMenuStrip = cmsTab;
            // Double buffering with painting in WM_PAINT reduces flicker while the pane redraws.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            webDashboard.IsWebBrowserContextMenuEnabled = false;
        }

        #endregion

        #region Object Inspection

        /// <summary>
        /// The field is set before Invoke, and Invoke waits for InspectObjectInternal to finish on
        /// the UI thread, so the caller returns after the page has been assigned.
        /// </summary>
        internal void InspectObject(IServerChild objectToInspect)
        {
            this._objectToInspect = objectToInspect;

            if (this.InvokeRequired)
            {
                this.Invoke(new InspectCallback(InspectObjectInternal));
            }
            else
            {
                InspectObjectInternal();
            }
        }

        private void InspectObjectInternal()
        {
            // A hidden pane gets empty content instead of a freshly built dashboard.
            if (this.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Hidden)
            {
                lblTitle.Text = "Dashboard";
                webDashboard.DocumentText = string.Empty;
                return;
            }

            if (_objectToInspect == null || _objectToInspect.Server == null || !_objectToInspect.Server.IsConnected)
            {
                lblTitle.Text = "Dashboard";
                webDashboard.DocumentText = string.Empty;
                return;
            }

            lblTitle.Text = _objectToInspect.FullName;

            // The dashboard maker is chosen by the server's database provider for this particular
            // object, then asked for the complete HTML text.
            string templateText = _objectToInspect.Server.DbProvider.DashboardMakerFactory.GetDashboardMaker(_objectToInspect).MakeDashboard();

            webDashboard.DocumentText = templateText;

            // If DocumentText still reads back as the empty stub, the assigned HTML did not take.
            // The page is then written to a new temp file, such as "<guid>.html" in the temp
            // folder, and loaded by navigating to that file; the previous render's file is deleted.
            if (webDashboard.DocumentText.Equals(DEFAULT_DOCTEXT, StringComparison.OrdinalIgnoreCase))
            {
                if (_tempFilePath != null)
                    File.Delete(_tempFilePath);
                _tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
                File.AppendAllText(_tempFilePath, templateText);
                webDashboard.Navigate(_tempFilePath);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        internal virtual void OnCloseAllButThis(CloseAllEventArgs e)
        {
            if (CloseAllButThis != null)
            {
                CloseAllButThis(this, e);
            }
        }

        #endregion

        #region Control Events

        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void CloseAllButThisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnCloseAllButThis(new CloseAllEventArgs(this));
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Nothing happens until an object has been inspected at least once.
            if (_objectToInspect != null)
            {
                InspectObject(_objectToInspect);
            }
        }

        /// <summary>
        /// Both the DocumentText path and the Navigate path end here, and each load brings a new
        /// body, so the zoom is applied again.
        /// </summary>
        private void webDashboard_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            SetZoomLevel();
        }

        private void cboZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetZoomLevel();
        }

        private void SetZoomLevel()
        {
            try
            {
                // Sets a CSS zoom on the body, e.g. "zoom:150%". The value is saved on the next
                // line only if this assignment succeeds; any failure leaves both unchanged.
                webDashboard.Document.Body.Style = string.Format("zoom:{0}%", this.ZoomLevel);
                DashboardOptions.ZoomLevel = this.ZoomLevel;
            }
            catch (Exception)
            {
            }
        }

        private int ZoomLevel
        {
            get
            {
                // Drops the last character, the "%", before parsing: "125%" gives 125, and text
                // that does not parse gives 100.
                int result = 100;
                if (Int32.TryParse(cboZoom.Text.Substring(0, cboZoom.Text.Length - 1), out result))
                    return result;
                return 100;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the header with title, refresh button and a fixed zoom list from 25% to 300%, the
        /// tab menu, and a browser that fills the rest with script errors and shortcuts off. It
        /// also wires every handler above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cboZoom = new System.Windows.Forms.ComboBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lblTitle = new System.Windows.Forms.Label();
            this.cmsTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllButThisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webDashboard = new System.Windows.Forms.WebBrowser();
            this.panel1.SuspendLayout();
            this.cmsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightSteelBlue;
            this.panel1.Controls.Add(this.cboZoom);
            this.panel1.Controls.Add(this.btnRefresh);
            this.panel1.Controls.Add(this.lblTitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(622, 46);
            this.panel1.TabIndex = 0;
            // 
            // cboZoom
            // 
            this.cboZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboZoom.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboZoom.FormattingEnabled = true;
            this.cboZoom.Items.AddRange(new object[] {
            "25%",
            "50%",
            "75%",
            "100%",
            "125%",
            "150%",
            "175%",
            "200%",
            "250%",
            "300%"});
            this.cboZoom.Location = new System.Drawing.Point(454, 9);
            this.cboZoom.Name = "cboZoom";
            this.cboZoom.Size = new System.Drawing.Size(121, 24);
            this.cboZoom.TabIndex = 2;
            this.cboZoom.SelectedIndexChanged += new System.EventHandler(this.cboZoom_SelectedIndexChanged);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.BackColor = System.Drawing.Color.Transparent;
            this.btnRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRefresh.Image = global::DbStudio.Properties.Resources._112_RefreshArrow_Blue_32x32;
            this.btnRefresh.Location = new System.Drawing.Point(581, 7);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(33, 32);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(112, 23);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Dashboard";
            // 
            // cmsTab
            // 
            this.cmsTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.closeAllButThisToolStripMenuItem});
            this.cmsTab.Name = "contextMenuStrip1";
            this.cmsTab.Size = new System.Drawing.Size(167, 48);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.CloseToolStripMenuItem_Click);
            // 
            // closeAllButThisToolStripMenuItem
            // 
            this.closeAllButThisToolStripMenuItem.Name = "closeAllButThisToolStripMenuItem";
            this.closeAllButThisToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.closeAllButThisToolStripMenuItem.Text = "Close &All But This";
            this.closeAllButThisToolStripMenuItem.Click += new System.EventHandler(this.CloseAllButThisToolStripMenuItem_Click);
            // 
            // webDashboard
            // 
            this.webDashboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webDashboard.Location = new System.Drawing.Point(0, 46);
            this.webDashboard.MinimumSize = new System.Drawing.Size(20, 20);
            this.webDashboard.Name = "webDashboard";
            this.webDashboard.ScriptErrorsSuppressed = true;
            this.webDashboard.Size = new System.Drawing.Size(622, 338);
            this.webDashboard.TabIndex = 1;
            this.webDashboard.WebBrowserShortcutsEnabled = false;
            this.webDashboard.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webDashboard_DocumentCompleted);
            // 
            // DashboardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 384);
            this.Controls.Add(this.webDashboard);
            this.Controls.Add(this.panel1);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.Document)));
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DashboardForm";
            this.Text = "Dashboard";
            this.Load += new System.EventHandler(this.DashboardForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.cmsTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
