/*
 * A dialog that collects connection settings for a chosen database engine, tests them and exposes
 * the result through Connection. On load it fills the engine list, and selecting an engine
 * rebuilds the authentication choices and the saved-profile list for that engine only. Picking a
 * profile copies its values into the controls. Connect validates the input, checks the connection,
 * optionally persists it and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Data;
using DbStudio.Core.Persistence;
using DbStudio.Data.Common;

namespace DbStudio.Gui {
  internal class ConnectForm : Form {
    private ConnectionInfo _connection;
    /// <summary>
    /// Re-entry guard so the profile selection handler ignores events raised while it is itself
    /// setting control values.
    /// </summary>
    private bool _loadingConnectionInfo = false;
    /// <summary>
    /// Kept index-aligned with cboSavedConnections.Items. Slot 0 is null for the blank entry, so a
    /// combo SelectedIndex indexes this list directly, as btnDelete_Click relies on.
    /// </summary>
    private List<ConnectionInfo> _connections = new List<ConnectionInfo>();
    /// <summary>
    /// Holds the real password of a loaded profile while txtPassword shows _passStub in its place.
    /// </summary>
    private string _password = string.Empty;
    private string _passStub = "************";
    private string _defaultConnectionName;

    private IContainer components = null;
    private Label lblServerName;
    private Label lblAuthentication;
    private Label lblUserName;
    private Label lblPassword;
    private ComboBox cboServerName;
    private ComboBox cboAuthentication;
    private TextBox txtUserName;
    private TextBox txtPassword;
    private CheckBox chkRememberPassword;
    private Panel pnlUserInfo;
    private Panel pnlHead;
    private Label lblAppTitle;
    private ComboBox cboDefaultDatabase;
    private Label lblDefaultDatabase;
    private Button btnCancel;
    private Button btnConnect;
    private ComboBox cboSavedConnections;
    private Label lblSavedConnections;
    private Button btnDelete;
    private CheckBox chkSaveConnection;
    private Panel pnlSavedConnections;
    private NumericUpDown numPort;
    private ListBox lstDbEngine;

    public ConnectForm() {
      this.InitializeComponent();
    }

    public ConnectForm(string defaultConnectionName)
      : this() {
      _defaultConnectionName = defaultConnectionName;
    }

    internal ConnectionInfo Connection {
      get { return _connection; }
    }
    /// <summary>
    /// Parses the selected item text back into the enum. Falls back to PostgreSql while the list is
    /// empty or nothing is selected.
    /// </summary>
    private DbEngine DbEngine {
      get {
        if (lstDbEngine.Items.Count > 0 && lstDbEngine.SelectedItem != null) {
          return (DbEngine)Enum.Parse(typeof(DbEngine), lstDbEngine.SelectedItem.ToString());
        }
        return DbEngine.PostgreSql;
      }
    }
    private DbStudio.Data.Common.Connection.IConnectionProvider ConnectionProvider {
      get {
        return DbStudioMain.DbProviderFactory.GetDbEngineProvider(DbEngine).ConnectionProvider;
      }
    }
    /// <summary>
    /// Index 0 is the Windows entry added first by LoadAuthTypes. The getter returns false while
    /// the list is empty, and the setter then does nothing.
    /// </summary>
    private bool IntegratedSecurity {
      get { return (cboAuthentication.Items.Count > 0 && cboAuthentication.SelectedIndex == 0); }
      set {
        if (cboAuthentication.Items.Count > 0) {
          cboAuthentication.SelectedIndex = value ? 0 : 1;
        }
      }
    }
    private string UserName {
      get { return txtUserName.Text.Trim(); }
      set { txtUserName.Text = value; }
    }
    private string Password {
      // If the box still shows the stub, the stored profile password is returned. Any edit to the
      // box makes its typed text win instead.
      get {
        if (txtPassword.Text == _passStub) {
          return _password;
        }
        else {
          return txtPassword.Text;
        }
      }
      set { txtPassword.Text = _password == _passStub ? string.Empty : _password; }
    }

    private void ConnectForm_Load(object sender, EventArgs e) {
      lblAppTitle.Text = ApplicationEx.ProductTitle;
      this.IntegratedSecurity = true;
      // Selecting index 0 in LoadDbEngines fires lstDbEngine_SelectedIndexChanged, which loads
      // auth types and profiles. That must happen before SelectDefaultConnection looks up a
      // profile.
      this.LoadDbEngines();
      this.SelectDefaultConnection();
    }

    private void SelectDefaultConnection() {
      if (!String.IsNullOrWhiteSpace(_defaultConnectionName)) {
        // Exact, case-sensitive match on DisplayName across all persisted profiles. Setting
        // lstDbEngine.Text switches the engine and reloads that engine's profiles before the
        // profile name is selected.
        ConnectionInfo ci = ConnectionInfoPersistor.Connections.Find(c => c.DisplayName.Equals(_defaultConnectionName));
        if (ci != null) {
          lstDbEngine.Text = ci.DbEngine.ToString();
          try {
            cboSavedConnections.Text = _defaultConnectionName;
          }
          catch {
            // do nothing
          }
        }
      }
    }

    private void LoadDbEngines() {
      lstDbEngine.Items.Clear();
      foreach (DbEngine de in Enum.GetValues(typeof(DbEngine))) {
        lstDbEngine.Items.Add(de.ToString());
      }
      if (lstDbEngine.Items.Count > 0) {
        lstDbEngine.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Example: three persisted profiles, two of them (A, B) for the current engine. _connections
    /// becomes [null, A, B], the combo gets "", "A", "B", and the server list gets each distinct
    /// server name once, by exact match.
    /// </summary>
    private void LoadConnections() {
      // The port is reset to the engine default before profiles load; picking a profile sets its
      // own port.
      numPort.Value = this.ConnectionProvider.DefaultPort;
      _connections.Clear();
      _connections.AddRange(ConnectionInfoPersistor.Connections.Where(i => i.DbEngine == DbEngine).ToArray());
      _connections.Insert(0, null);
      this.ResetControls();
      this.cboSavedConnections.Items.Clear();
      this.cboServerName.Items.Clear();
      foreach (ConnectionInfo ci in _connections) {
        if (ci == null) {
          this.cboSavedConnections.Items.Add(String.Empty);
        }
        else {
          cboSavedConnections.Items.Add(ci.DisplayName);
          if (cboServerName.FindStringExact(ci.ServerName) == -1) {
            this.cboServerName.Items.Add(ci.ServerName);
          }
        }
      }

      if (this.cboSavedConnections.Items.Count > 0) {
        // Selecting the blank entry fires the selection handler, which clears the fields.
        this.cboSavedConnections.SelectedIndex = 0;
        this.pnlSavedConnections.Enabled = true;
      }
      else {
        this.pnlSavedConnections.Enabled = false;
      }
    }

    /// <summary>
    /// The order is significant: the IntegratedSecurity property maps index 0 to Windows and index
    /// 1 to engine authentication.
    /// </summary>
    private void LoadAuthTypes() {
      this.cboAuthentication.Items.Clear();
      this.cboAuthentication.Items.Add("Windows Authentication");
      this.cboAuthentication.Items.Add(this.DbEngine.ToString() + " Authentication");
      this.cboAuthentication.SelectedIndex = 0;
    }

    private void lstDbEngine_SelectedIndexChanged(object sender, EventArgs e) {
      // Auth types go first because loading a profile sets IntegratedSecurity, which needs the
      // items to be present.
      this.LoadAuthTypes();
      this.LoadConnections();
    }

    private void cboSavedConnections_SelectedIndexChanged(object sender, EventArgs e) {
      if (!_loadingConnectionInfo) {
        _loadingConnectionInfo = true;
        try {
          this.ResetControls();
          if (this.cboSavedConnections.Text != string.Empty) {
            // Case-insensitive lookup by display name. If two profiles share a name, the first one
            // wins.
            ConnectionInfo ci = _connections.Where(i => i != null).FirstOrDefault(i => i.DisplayName.Equals(cboSavedConnections.Text, StringComparison.OrdinalIgnoreCase));
            if (ci != null) {
              cboServerName.Text = ci.ServerName;
              numPort.Value = ci.Port;
              cboDefaultDatabase.Text = ci.DatabaseName;
              this.IntegratedSecurity = ci.IntegratedSecurity;
              chkRememberPassword.Checked = ci.SavePassword;
              UserName = ci.UserName;
              // The stored password is kept only when it was remembered and engine authentication
              // is used. Otherwise both the field and the box are cleared.
              if (chkRememberPassword.Checked && !IntegratedSecurity) {
                _password = ci.Password;
                this.txtPassword.Text = _passStub;
              }
              else {
                _password = string.Empty;
                this.txtPassword.Text = string.Empty;
              }
            }
          }
        }
        finally {
          _loadingConnectionInfo = false;
        }
      }
    }

    private void cboDefaultDatabase_DropDown(object sender, EventArgs e) {
      // Runs on every dropdown opening, so the list reflects the current server, port and
      // credentials.
      this.LoadDatabases();
    }

    private void cboAuthentication_SelectedIndexChanged(object sender, EventArgs e) {
      this.pnlUserInfo.Enabled = !this.IntegratedSecurity;
    }

    private void btnConnect_Click(object sender, EventArgs e) {
      if (this.Connect()) {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private void btnDelete_Click(object sender, EventArgs e) {
      try {
        // The blank entry at index 0 is skipped because its text is empty.
        if (this.cboSavedConnections.SelectedIndex != -1 && cboSavedConnections.Text != string.Empty) {
          DialogResult result = MessageBox.Show("Do you want to remove this connection?", ApplicationEx.ProductTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
          if (result == DialogResult.Yes) {
            // Relies on _connections staying aligned with the combo items. LoadConnections then
            // rebuilds both.
            ConnectionInfo ci = _connections[cboSavedConnections.SelectedIndex];
            if (ci != null) {
              ConnectionInfoPersistor.RemoveConnection(ci);
              this.LoadConnections();
            }
          }
        }
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void LoadDatabases() {
      // Refresh repaints the form so the wait cursor appears before the blocking database query.
      this.UseWaitCursor = true;
      this.Refresh();
      string db, server;
      IStaticProvider sp = DbStudioMain.DbProviderFactory.GetDbEngineProvider(this.DbEngine).StaticProvider;
      // An empty server box means the provider's LocalServerName. The list is fetched through the
      // provider's DefaultDatabase.
      server = (cboServerName.Text.Length == 0) ? sp.LocalServerName : cboServerName.Text;
      db = sp.DefaultDatabase;
      IServer serv = null;
      cboDefaultDatabase.Items.Clear();
      try {
        serv = new DbStudio.Data.Server(new DbStudio.Data.ConnectionInfo(server, (int)numPort.Value, db, UserName, Password, IntegratedSecurity, false, DbEngine));
        foreach (IDatabase d in serv.GetDatabases()) {
          cboDefaultDatabase.Items.Add(d.Name);
        }
      }
      catch {
        // Any failure leaves a single placeholder entry in place of the database list.
        cboDefaultDatabase.Items.Add("<Count not load database list>");
      }
      finally {
        if (serv != null) {
          serv = null;
        }
        this.UseWaitCursor = false;
      }
    }

    /// <summary>
    /// Returns false, after showing a message, when engine authentication has no user name or when
    /// CheckConnection fails. For example, a blank server and database resolve to the provider's
    /// LocalServerName and DefaultDatabase.
    /// </summary>
    private bool Connect() {
      cboServerName.Text = cboServerName.Text.Trim();
      IStaticProvider sp = DbStudioMain.DbProviderFactory.GetDbEngineProvider(DbEngine).StaticProvider;
      string server = (cboServerName.Text.Length == 0) ? sp.LocalServerName : cboServerName.Text;
      if (!IntegratedSecurity && UserName.Length == 0) {
        MessageBox.Show("Please enter a user name.", ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
      string database = (cboDefaultDatabase.Text.Trim().Length == 0) ? sp.DefaultDatabase : cboDefaultDatabase.Text.Trim();
      _connection = new DbStudio.Data.ConnectionInfo(server, (int)numPort.Value, database, UserName, Password, IntegratedSecurity, this.chkRememberPassword.Checked, DbEngine);
      string msg;
      if (!_connection.CheckConnection(out msg)) {
        MessageBox.Show(msg, ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      // Persisted only after a successful connection check.
      if (chkSaveConnection.Checked) {
        ConnectionInfoPersistor.AddConnection(_connection);
      }
      return true;
    }

    /// <summary>
    /// Leaves the port and _password as they are. The port is set by LoadConnections or by a
    /// selected profile.
    /// </summary>
    private void ResetControls() {
      cboServerName.Text = string.Empty;
      cboDefaultDatabase.Text = string.Empty;
      this.IntegratedSecurity = true;
      chkRememberPassword.Checked = false;
      UserName = string.Empty;
      txtPassword.Text = string.Empty;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the event handlers. chkSaveConnection starts checked. Enter
    /// triggers Connect and Escape triggers Cancel through AcceptButton and CancelButton.
    /// </summary>
    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectForm));
      this.lblServerName = new Label();
      this.lblAuthentication = new Label();
      this.lblUserName = new Label();
      this.lblPassword = new Label();
      this.cboServerName = new ComboBox();
      this.cboAuthentication = new ComboBox();
      this.txtUserName = new TextBox();
      this.txtPassword = new TextBox();
      this.chkRememberPassword = new CheckBox();
      this.pnlUserInfo = new Panel();
      this.cboDefaultDatabase = new ComboBox();
      this.lblDefaultDatabase = new Label();
      this.btnCancel = new Button();
      this.btnConnect = new Button();
      this.pnlHead = new Panel();
      this.lblAppTitle = new Label();
      this.cboSavedConnections = new ComboBox();
      this.lblSavedConnections = new Label();
      this.btnDelete = new Button();
      this.chkSaveConnection = new CheckBox();
      this.pnlSavedConnections = new Panel();
      this.numPort = new NumericUpDown();
      this.lstDbEngine = new ListBox();
      this.pnlUserInfo.SuspendLayout();
      this.pnlHead.SuspendLayout();
      this.pnlSavedConnections.SuspendLayout();
      ((ISupportInitialize)(this.numPort)).BeginInit();
      this.SuspendLayout();
      // 
      // lblServerName
      // 
      this.lblServerName.AutoSize = true;
      this.lblServerName.Location = new Point(131, 97);
      this.lblServerName.Name = "lblServerName";
      this.lblServerName.Size = new Size(73, 13);
      this.lblServerName.TabIndex = 2;
      this.lblServerName.Text = "&Host and Port";
      // 
      // lblAuthentication
      // 
      this.lblAuthentication.AutoSize = true;
      this.lblAuthentication.Location = new Point(130, 155);
      this.lblAuthentication.Name = "lblAuthentication";
      this.lblAuthentication.Size = new Size(77, 13);
      this.lblAuthentication.TabIndex = 7;
      this.lblAuthentication.Text = "Authentication";
      // 
      // lblUserName
      // 
      this.lblUserName.AutoSize = true;
      this.lblUserName.Location = new Point(14, 4);
      this.lblUserName.Name = "lblUserName";
      this.lblUserName.Size = new Size(58, 13);
      this.lblUserName.TabIndex = 0;
      this.lblUserName.Text = "&User name";
      // 
      // lblPassword
      // 
      this.lblPassword.AutoSize = true;
      this.lblPassword.Location = new Point(14, 31);
      this.lblPassword.Name = "lblPassword";
      this.lblPassword.Size = new Size(53, 13);
      this.lblPassword.TabIndex = 2;
      this.lblPassword.Text = "&Password";
      // 
      // cboServerName
      // 
      this.cboServerName.FormattingEnabled = true;
      this.cboServerName.Location = new Point(234, 97);
      this.cboServerName.Name = "cboServerName";
      this.cboServerName.Size = new Size(240, 21);
      this.cboServerName.TabIndex = 3;
      // 
      // cboAuthentication
      // 
      this.cboAuthentication.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cboAuthentication.FormattingEnabled = true;
      this.cboAuthentication.Location = new Point(234, 155);
      this.cboAuthentication.Name = "cboAuthentication";
      this.cboAuthentication.Size = new Size(240, 21);
      this.cboAuthentication.TabIndex = 8;
      this.cboAuthentication.SelectedIndexChanged += new EventHandler(this.cboAuthentication_SelectedIndexChanged);
      // 
      // txtUserName
      // 
      this.txtUserName.Location = new Point(100, 4);
      this.txtUserName.Name = "txtUserName";
      this.txtUserName.Size = new Size(223, 21);
      this.txtUserName.TabIndex = 1;
      // 
      // txtPassword
      // 
      this.txtPassword.Location = new Point(100, 31);
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.PasswordChar = '*';
      this.txtPassword.Size = new Size(223, 21);
      this.txtPassword.TabIndex = 3;
      // 
      // chkRememberPassword
      // 
      this.chkRememberPassword.AutoSize = true;
      this.chkRememberPassword.Location = new Point(100, 54);
      this.chkRememberPassword.Name = "chkRememberPassword";
      this.chkRememberPassword.Size = new Size(126, 17);
      this.chkRememberPassword.TabIndex = 4;
      this.chkRememberPassword.Text = "&Remember password";
      this.chkRememberPassword.UseVisualStyleBackColor = true;
      // 
      // pnlUserInfo
      // 
      this.pnlUserInfo.Controls.Add(this.txtUserName);
      this.pnlUserInfo.Controls.Add(this.chkRememberPassword);
      this.pnlUserInfo.Controls.Add(this.lblUserName);
      this.pnlUserInfo.Controls.Add(this.txtPassword);
      this.pnlUserInfo.Controls.Add(this.lblPassword);
      this.pnlUserInfo.Location = new Point(134, 179);
      this.pnlUserInfo.Name = "pnlUserInfo";
      this.pnlUserInfo.Size = new Size(343, 77);
      this.pnlUserInfo.TabIndex = 9;
      // 
      // cboDefaultDatabase
      // 
      this.cboDefaultDatabase.FormattingEnabled = true;
      this.cboDefaultDatabase.Location = new Point(234, 126);
      this.cboDefaultDatabase.Name = "cboDefaultDatabase";
      this.cboDefaultDatabase.Size = new Size(240, 21);
      this.cboDefaultDatabase.TabIndex = 6;
      this.cboDefaultDatabase.DropDown += new EventHandler(this.cboDefaultDatabase_DropDown);
      // 
      // lblDefaultDatabase
      // 
      this.lblDefaultDatabase.AutoSize = true;
      this.lblDefaultDatabase.Location = new Point(131, 126);
      this.lblDefaultDatabase.Name = "lblDefaultDatabase";
      this.lblDefaultDatabase.Size = new Size(53, 13);
      this.lblDefaultDatabase.TabIndex = 5;
      this.lblDefaultDatabase.Text = "&Database";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Location = new Point(537, 281);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new Size(75, 23);
      this.btnCancel.TabIndex = 12;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnConnect
      // 
      this.btnConnect.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btnConnect.Location = new Point(456, 281);
      this.btnConnect.Name = "btnConnect";
      this.btnConnect.Size = new Size(75, 23);
      this.btnConnect.TabIndex = 11;
      this.btnConnect.Text = "Connect";
      this.btnConnect.UseVisualStyleBackColor = true;
      this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
      // 
      // pnlHead
      // 
      this.pnlHead.BackColor = Color.LightSteelBlue;
      this.pnlHead.BackgroundImageLayout = ImageLayout.None;
      this.pnlHead.Controls.Add(this.lblAppTitle);
      this.pnlHead.Dock = DockStyle.Top;
      this.pnlHead.Location = new Point(0, 0);
      this.pnlHead.Name = "pnlHead";
      this.pnlHead.Size = new Size(624, 57);
      this.pnlHead.TabIndex = 0;
      // 
      // lblAppTitle
      // 
      this.lblAppTitle.AutoSize = true;
      this.lblAppTitle.BackColor = Color.Transparent;
      this.lblAppTitle.Font = new Font("Trebuchet MS", 21.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.lblAppTitle.Location = new Point(12, 9);
      this.lblAppTitle.Name = "lblAppTitle";
      this.lblAppTitle.Size = new Size(201, 37);
      this.lblAppTitle.TabIndex = 0;
      this.lblAppTitle.Text = "<<AppTitle>>";
      // 
      // cboSavedConnections
      // 
      this.cboSavedConnections.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cboSavedConnections.FormattingEnabled = true;
      this.cboSavedConnections.Location = new Point(105, 2);
      this.cboSavedConnections.Name = "cboSavedConnections";
      this.cboSavedConnections.Size = new Size(335, 21);
      this.cboSavedConnections.TabIndex = 1;
      this.cboSavedConnections.SelectedIndexChanged += new EventHandler(this.cboSavedConnections_SelectedIndexChanged);
      // 
      // lblSavedConnections
      // 
      this.lblSavedConnections.AutoSize = true;
      this.lblSavedConnections.Location = new Point(2, 2);
      this.lblSavedConnections.Name = "lblSavedConnections";
      this.lblSavedConnections.Size = new Size(99, 13);
      this.lblSavedConnections.TabIndex = 0;
      this.lblSavedConnections.Text = "Sa&ved Connections";
      // 
      // btnDelete
      // 
      this.btnDelete.Location = new Point(446, 2);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new Size(24, 23);
      this.btnDelete.TabIndex = 2;
      this.btnDelete.Text = "X";
      this.btnDelete.UseVisualStyleBackColor = true;
      this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
      // 
      // chkSaveConnection
      // 
      this.chkSaveConnection.AutoSize = true;
      this.chkSaveConnection.Checked = true;
      this.chkSaveConnection.CheckState = CheckState.Checked;
      this.chkSaveConnection.Location = new Point(234, 256);
      this.chkSaveConnection.Name = "chkSaveConnection";
      this.chkSaveConnection.Size = new Size(127, 17);
      this.chkSaveConnection.TabIndex = 10;
      this.chkSaveConnection.Text = "Save this Connection";
      this.chkSaveConnection.UseVisualStyleBackColor = true;
      // 
      // pnlSavedConnections
      // 
      this.pnlSavedConnections.Controls.Add(this.lblSavedConnections);
      this.pnlSavedConnections.Controls.Add(this.cboSavedConnections);
      this.pnlSavedConnections.Controls.Add(this.btnDelete);
      this.pnlSavedConnections.Location = new Point(129, 65);
      this.pnlSavedConnections.Name = "pnlSavedConnections";
      this.pnlSavedConnections.Size = new Size(476, 28);
      this.pnlSavedConnections.TabIndex = 1;
      // 
      // numPort
      // 
      this.numPort.Location = new Point(480, 97);
      this.numPort.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
      this.numPort.Name = "numPort";
      this.numPort.Size = new Size(70, 21);
      this.numPort.TabIndex = 4;
      // 
      // lstDbEngine
      // 
      this.lstDbEngine.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.lstDbEngine.FormattingEnabled = true;
      this.lstDbEngine.ItemHeight = 16;
      this.lstDbEngine.Location = new Point(4, 63);
      this.lstDbEngine.Name = "lstDbEngine";
      this.lstDbEngine.Size = new Size(108, 244);
      this.lstDbEngine.TabIndex = 13;
      this.lstDbEngine.SelectedIndexChanged += new EventHandler(this.lstDbEngine_SelectedIndexChanged);
      // 
      // ConnectForm
      // 
      this.AcceptButton = this.btnConnect;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new Size(624, 316);
      this.ControlBox = false;
      this.Controls.Add(this.lstDbEngine);
      this.Controls.Add(this.numPort);
      this.Controls.Add(this.pnlSavedConnections);
      this.Controls.Add(this.chkSaveConnection);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnConnect);
      this.Controls.Add(this.cboDefaultDatabase);
      this.Controls.Add(this.lblDefaultDatabase);
      this.Controls.Add(this.pnlHead);
      this.Controls.Add(this.pnlUserInfo);
      this.Controls.Add(this.cboAuthentication);
      this.Controls.Add(this.cboServerName);
      this.Controls.Add(this.lblAuthentication);
      this.Controls.Add(this.lblServerName);
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConnectForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = " ";
      this.Load += new EventHandler(this.ConnectForm_Load);
      this.pnlUserInfo.ResumeLayout(false);
      this.pnlUserInfo.PerformLayout();
      this.pnlHead.ResumeLayout(false);
      this.pnlHead.PerformLayout();
      this.pnlSavedConnections.ResumeLayout(false);
      this.pnlSavedConnections.PerformLayout();
      ((ISupportInitialize)(this.numPort)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
