/*
 * Hosts one SQL editor bound to a server, above a tab control holding a grid panel and a message
 * box, and tracks the window's file name and unsaved state for saving and closing. Execute clears
 * the results, increments _runId and starts a worker thread that fills a DataSet through the
 * server's data provider while collecting the provider's messages. The worker hands its results to
 * ShowResults on the UI thread through Invoke, but only if the run id it captured is still current
 * and the form is not disposed. Stop increments the id so the running worker's results are
 * dropped. ShowResults builds one read-only grid per table and appends the messages, any error and
 * the elapsed time.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Data;
using DbStudio.Data.Common;
using DbStudio.Gui;
using DbStudio.TextEditor;
using WeifenLuo.WinFormsUI.Docking;

namespace DbStudio
{
    /// <summary>
    /// A query window: an SQL editor on one server, a grid per result set and the messages of the
    /// last run. Execute runs on a worker thread; Stop abandons the run and frees the window.
    /// </summary>
    internal class QueryForm : DockContent, ISaveable
    {
        /// <summary>
        /// Shared by all query windows, so untitled names count up across them: Query1.sql,
        /// Query2.sql, and so on.
        /// </summary>
        private static int _queryCount;

        private readonly DbStudioEditorControl _editor;
        private readonly TabControl _tabResults;
        private readonly Panel _pnlGrids;
        private readonly TextBox _txtMessages;
        /// <summary>
        /// _fileName is the name shown in the title, without folders; _filePath is the full path
        /// once saved, or the bare generated name until then.
        /// </summary>
        private string _fileName;
        private string _filePath;
        private bool _isDirty;
        /// <summary>
        /// Both Execute and Stop increment this; a worker delivers results only while it still
        /// equals the id that worker captured.
        /// </summary>
        private int _runId;

        internal QueryForm(IServer server)
        {
            _fileName = NewFileName();
            // The bare generated name is not a rooted path, so IsSaved is false and the first Save
            // goes through SaveAs.
            _filePath = _fileName;
            this.DockAreas = DockAreas.Document | DockAreas.Float;

            _editor = new DbStudioEditorControl();
            _editor.Dock = DockStyle.Fill;
            _editor.AllowDrop = true;
            _editor.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.Text) ? DragDropEffects.Copy : DragDropEffects.None;
            _editor.DragDrop += Editor_DragDrop;

            _pnlGrids = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            _txtMessages = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
            _tabResults = new TabControl { Dock = DockStyle.Fill };
            _tabResults.TabPages.Add("Results");
            _tabResults.TabPages.Add("Messages");
            _tabResults.TabPages[0].Controls.Add(_pnlGrids);
            _tabResults.TabPages[1].Controls.Add(_txtMessages);

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(_editor);
            split.Panel2.Controls.Add(_tabResults);
            this.Controls.Add(split);
            this.Size = new Size(800, 600);
            split.SplitterDistance = 300;

            this.Server = server;
            _editor.TextChanged += (s, e) => { _isDirty = true; UpdateTitle(); };
            UpdateTitle();
        }

        internal static string NewFileName()
        {
            return string.Format("Query{0}.sql", ++_queryCount);
        }

        internal DbStudioEditorControl Editor
        {
            get { return _editor; }
        }

        internal IServer Server
        {
            get { return _editor.Server; }
            set
            {
                _editor.Server = value;
                // SQL Server gets its own language; any other engine is treated as PostgreSQL, and
                // no server gives none.
                _editor.EditorLanguage = value == null ? EditorLanguage.None
                    : value.DbEngine == DbEngine.SqlServer ? EditorLanguage.SqlServer : EditorLanguage.PostgreSql;
                UpdateTitle();
            }
        }

        internal bool IsExecuting { get; private set; }

        internal string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Sets the text as loaded, so the window starts unchanged.
        /// </summary>
        internal void SetText(string text, bool isDirty)
        {
            _editor.Text = text;
            // Assigned after the text, so it overrides whatever the TextChanged handler set for
            // this change.
            _isDirty = isDirty;
            UpdateTitle();
        }

        /// <summary>
        /// Reads a file into the window, which then saves back to it.
        /// </summary>
        internal void LoadFile(string filePath)
        {
            SetText(File.ReadAllText(filePath), false);
            // The full path is kept for saving, and the title shows only its file part.
            this.FileName = filePath;
        }

        #region ISaveable

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _filePath = value;
                // For example, C:\q\a.sql is saved to that path and shown as a.sql.
                _fileName = Path.GetFileName(value);
                UpdateTitle();
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
        }

        internal bool IsSaved
        {
            // Generated names such as Query3.sql are not rooted, so a window counts as saved only
            // once it holds an absolute path.
            get { return Path.IsPathRooted(_filePath); }
        }

        /// <summary>
        /// A window never saved to a file asks for a file name first.
        /// </summary>
        public bool Save()
        {
            if (!IsSaved)
                return SaveAs();
            File.WriteAllText(_filePath, _editor.Text);
            _isDirty = false;
            FileService.RecentOpen.AddLastFile(_filePath);
            UpdateTitle();
            return true;
        }

        internal bool SaveAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "SQL files (*.sql)|*.sql|All files (*.*)|*.*";
                dialog.FileName = _fileName;
                // Cancelling leaves the name and path unchanged and reports that nothing was
                // saved.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return false;
                this.FileName = dialog.FileName;
            }
            return Save();
        }

        /// <summary>
        /// A changed text asks whether to save it; Cancel keeps the window open.
        /// </summary>
        public bool CanClose
        {
            get
            {
                if (!_isDirty)
                    return true;
                switch (MessageBox.Show(string.Format("Save changes to {0}?", _fileName), ApplicationEx.ProductTitle,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    // Yes keeps the window open if the save fails or Save As is cancelled; any
                    // answer other than Yes or No keeps it open.
                    case DialogResult.Yes: return Save();
                    case DialogResult.No: return true;
                    default: return false;
                }
            }
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the main form or an exit requested by the application skips the prompt; any
            // other close asks through CanClose.
            if (e.CloseReason != CloseReason.MdiFormClosing && e.CloseReason != CloseReason.ApplicationExitCall && !CanClose)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        private void UpdateTitle()
        {
            string title = _fileName + (_isDirty ? " *" : string.Empty);
            this.Text = title;
            this.ToolTipText = Server == null ? title : title + " - " + Server.DisplayName;
        }

        private void Editor_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Text))
                _editor.ActiveTextAreaControl.TextArea.InsertString((string)e.Data.GetData(DataFormats.Text));
        }

        /// <summary>
        /// Runs the selection, or all the text when nothing is selected, on a worker thread. Each
        /// result set gets a grid; notices and errors go to the messages.
        /// </summary>
        internal void Execute()
        {
            // A second Execute while a run is active, or one with no server, does nothing.
            if (IsExecuting || Server == null)
                return;

            string queryText = _editor.SelectedText;
            if (string.IsNullOrEmpty(queryText))
                queryText = _editor.Text;

            IsExecuting = true;
            // Captured by the worker; a later Stop or Execute makes it stale.
            int runId = ++_runId;
            _pnlGrids.Controls.Clear();
            _txtMessages.Clear();
            IDataProvider dataProvider = Server.DbProvider.DataProvider;
            StringBuilder messages = new StringBuilder();
            // Appends under a lock because the handler runs on whatever thread the provider raises
            // the event on.
            EventHandler<ConnectionMessageEventArgs> onMessage = (s, e) => { lock (messages) messages.AppendLine(e.Message); };

            Thread thread = new Thread(() =>
            {
                DataSet dataSet = new DataSet();
                Exception error = null;
                Stopwatch watch = Stopwatch.StartNew();
                // Subscribed for this run only and removed in finally, so the handler is detached
                // even when ExecuteDataSet throws.
                dataProvider.ConnectionMessage += onMessage;
                try
                {
                    dataProvider.ExecuteDataSet(queryText, dataSet);
                }
                catch (Exception ex)
                {
                    // The error is kept rather than rethrown, so whatever tables and messages were
                    // gathered are still shown along with it.
                    error = ex;
                }
                finally
                {
                    dataProvider.ConnectionMessage -= onMessage;
                }
                watch.Stop();
                // Results are dropped when a Stop or a later Execute changed the id, or the window
                // is gone; Invoke makes the worker wait until ShowResults returns.
                if (runId == _runId && !IsDisposed)
                    this.Invoke(new Action(() => ShowResults(dataSet, messages.ToString(), error, watch.Elapsed)));
            });
            // A background thread, so a run still going does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The abandoned run goes on by itself; its results are dropped.
        /// </summary>
        internal void Stop()
        {
            if (!IsExecuting)
                return;
            // Makes the running worker's captured id stale; the worker itself keeps going until
            // ExecuteDataSet returns.
            _runId++;
            // Cleared at once, so Execute can start a new run while the abandoned worker is still
            // busy.
            IsExecuting = false;
            _txtMessages.AppendText("Query stopped." + Environment.NewLine);
            _tabResults.SelectedIndex = 1;
        }

        private void ShowResults(DataSet dataSet, string messages, Exception error, TimeSpan elapsed)
        {
            IsExecuting = false;
            foreach (DataTable table in dataSet.Tables)
            {
                DataGridView grid = new DataGridView
                {
                    Dock = DockStyle.Top,
                    Height = 200,
                    ReadOnly = true,
                    AllowUserToAddRows = false,
                    DataSource = table
                };
                _pnlGrids.Controls.Add(grid);
                // Docking lays out controls from the back of the z-order, so bringing each new
                // grid to the front puts it below the earlier ones, keeping the first result set
                // on top.
                grid.BringToFront();
            }

            _txtMessages.AppendText(messages);
            if (error != null)
            {
                _txtMessages.AppendText(error.Message + Environment.NewLine);
                // The error also goes to the main window's error list.
                MainForm.Instance.ErrorForm.AddError(error);
            }
            _txtMessages.AppendText(string.Format("Query executed in {0}.", Utility.GetFormattedTime(elapsed)) + Environment.NewLine);
            // The Messages tab is shown after an error or when no result set came back; otherwise
            // the Results tab is shown.
            _tabResults.SelectedIndex = error != null || dataSet.Tables.Count == 0 ? 1 : 0;
        }
    }
}
