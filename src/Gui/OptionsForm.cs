/*
 * Lists a fixed set of option panels in a ListView and swaps the chosen panel into a content area.
 * All panels are built when the dialog opens and live as long as it does, so edits on a panel
 * survive switching away and back. OK asks each panel to save and then writes the settings file.
 */
using System.Drawing;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Gui.Options;

namespace DbStudio.Gui
{
    /// <summary>
    /// The options dialog: the panels listed by their Text and Image, the chosen one shown beside
    /// the list. OK saves every panel and the properties; Cancel saves nothing.
    /// </summary>
    internal class OptionsForm : Form
    {
        private readonly BaseOptionsPanel[] _panels;
        private readonly ListView _lvwPanels;
        private readonly Panel _pnlContent;

        public OptionsForm()
        {
            this.Text = "Options";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(700, 380);

            // The order here is the list order: index i of this array is list item i and image i.
            _panels = new BaseOptionsPanel[] {
                new GeneralOptionsPanel(), new EditorOptionsPanel(), new ConnectionOptionsPanel(),
                new DashboardOptionsPanel(), new FileBrowserOptionsPanel(), new CodeCompletionOptionsPanel() };

            _lvwPanels = new ListView { View = View.List, MultiSelect = false, HideSelection = false };
            _lvwPanels.SetBounds(8, 8, 190, 326);
            _lvwPanels.SmallImageList = new ImageList();
            _pnlContent = new Panel();
            _pnlContent.SetBounds(206, 8, 486, 326);

            for (int i = 0; i < _panels.Length; i++)
            {
                _lvwPanels.SmallImageList.Images.Add(_panels[i].Image);
                _lvwPanels.Items.Add(new ListViewItem(_panels[i].Text, i));
            }
            _lvwPanels.SelectedIndexChanged += (s, e) =>
            {
                // SelectedIndexChanged also fires when the old item is deselected, while nothing
                // is selected yet, hence the count check.
                if (_lvwPanels.SelectedIndices.Count > 0)
                    ShowPanel(_panels[_lvwPanels.SelectedIndices[0]]);
            };

            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            btnOk.SetBounds(536, 345, 75, 23);
            // Click runs before the dialog closes on the button's DialogResult, so saving finishes
            // first.
            btnOk.Click += (s, e) => SaveOptions();
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(617, 345, 75, 23);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;

            this.Controls.AddRange(new Control[] { _lvwPanels, _pnlContent, btnOk, btnCancel });
            // The first panel is shown at start, although its list item is not selected.
            ShowPanel(_panels[0]);
        }

        private void ShowPanel(BaseOptionsPanel panel)
        {
            // Clear detaches the previous panel without disposing it, so it can be shown again.
            _pnlContent.Controls.Clear();
            panel.Dock = DockStyle.Fill;
            _pnlContent.Controls.Add(panel);
            panel.SetActive();
        }

        private void SaveOptions()
        {
            // Panels that were never shown are saved too.
            foreach (BaseOptionsPanel panel in _panels)
                panel.SaveContents();
            PropertyService.Save();
        }
    }
}
