using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Gui;
using WeifenLuo.WinFormsUI.Docking;

namespace DbStudio
{
    /// <summary>
    /// The main window: a menu and a DockPanel holding the tool windows around the document
    /// area. The layout is saved on close and restored at the next start.
    /// </summary>
    internal partial class MainForm : Form
    {
        private static MainForm _instance;

        private DockPanel dockPanel;
        private MenuStrip menuStrip;
        private ErrorForm _errorForm;

        internal event EventHandler Ready;

        internal static MainForm Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                    _instance = new MainForm();
                return _instance;
            }
        }

        private MainForm()
        {
            this.Text = ApplicationEx.ProductTitle;
            this.Size = new Size(1100, 750);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.IsMdiContainer = true;

            dockPanel = new DockPanel();
            dockPanel.Dock = DockStyle.Fill;
            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            dockPanel.Theme = CreateTheme(GeneralOptions.ThemeName);

            menuStrip = new MenuStrip();
            this.MainMenuStrip = menuStrip;
            this.Controls.Add(dockPanel);
            this.Controls.Add(menuStrip);

            _errorForm = new ErrorForm();

            InitializeMenu();
            InitializeToolWindows();
        }

        internal ErrorForm ErrorForm
        {
            get { return _errorForm; }
        }

        internal DockPanel DockPanel
        {
            get { return dockPanel; }
        }

        /// <summary>
        /// Maps a stored theme name such as "VS 2015 (Dark)" to its theme; "VS 2005" has no colour
        /// variant. An unknown name gives the default "VS 2015 (Light)".
        /// </summary>
        internal static ThemeBase CreateTheme(string themeName)
        {
            switch (themeName)
            {
                case "VS 2005": return new VS2005Theme();
                case "VS 2012 (Light)": return new VS2012LightTheme();
                case "VS 2012 (Dark)": return new VS2012DarkTheme();
                case "VS 2012 (Blue)": return new VS2012BlueTheme();
                case "VS 2013 (Light)": return new VS2013LightTheme();
                case "VS 2013 (Dark)": return new VS2013DarkTheme();
                case "VS 2013 (Blue)": return new VS2013BlueTheme();
                case "VS 2015 (Dark)": return new VS2015DarkTheme();
                case "VS 2015 (Blue)": return new VS2015BlueTheme();
                default: return new VS2015LightTheme();
            }
        }

        private ToolStripMenuItem AddMenu(string text)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menuStrip.Items.Add(menu);
            return menu;
        }

        private static ToolStripMenuItem AddItem(ToolStripMenuItem menu, string text, Keys keys, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, onClick);
            item.ShortcutKeys = keys;
            menu.DropDownItems.Add(item);
            return item;
        }

        private void InitializeMenu()
        {
            ToolStripMenuItem fileMenu = AddMenu("&File");
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            AddItem(fileMenu, "E&xit", Keys.None, (s, e) => this.Close());

            ToolStripMenuItem viewMenu = AddMenu("&View");
            AddItem(viewMenu, "&Errors", Keys.None, (s, e) => _errorForm.Show(dockPanel));
        }

        /// <summary>
        /// The saved layout places the tool windows when it can be read; otherwise they take their
        /// default places.
        /// </summary>
        private void InitializeToolWindows()
        {
            _errorForm.HideOnClose = true;
            if (File.Exists(EnvironmentService.LayoutFile))
            {
                try
                {
                    dockPanel.LoadFromXml(EnvironmentService.LayoutFile, GetContentFromPersistString);
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Error("Layout could not be restored", ex);
                }
            }
            _errorForm.Show(dockPanel, DockState.DockBottom);
        }

        private IDockContent GetContentFromPersistString(string persistString)
        {
            if (persistString == typeof(ErrorForm).ToString())
                return _errorForm;
            return null;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Ready?.Invoke(this, EventArgs.Empty);

            if (!EulaOptions.IsEulaAccepted)
            {
                using (EulaForm eulaForm = new EulaForm())
                {
                    if (eulaForm.ShowDialog(this) != DialogResult.OK)
                    {
                        Application.Exit();
                        return;
                    }
                }
                EulaOptions.IsEulaAccepted = true;
                EulaOptions.EulaAcceptedDateTime = DateTime.Now.ToString();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            dockPanel.SaveAsXml(EnvironmentService.LayoutFile);
            base.OnFormClosed(e);
        }
    }
}
