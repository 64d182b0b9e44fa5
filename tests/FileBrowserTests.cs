/*
 * Tests of the file browser pane in the running main window, reached through TestEnvironment.
 * Tests that touch files build a fresh temporary folder with MakeFolder and add nodes to the view
 * on the UI thread with Invoke. They wait with WaitUntil for work the tree does later, and remove
 * both the nodes and the folder in a finally block. The last test sets the fixed-drives option
 * through its options panel and restores the stored value afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.FileBrowser;
using DbStudio.Gui.Options;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 8: the File Browser tree, opening its files and the fixed-drives option.</summary>
    public class FileBrowserTests
    {
        public FileBrowserTests()
        {
            TestEnvironment.Start();
        }

        static string MakeFolder()
        {
            // A GUID in the name keeps runs apart. The folder holds a subfolder with one script,
            // an empty subfolder, two scripts and a text file that the tree must leave out.
            string folder = Path.Combine(Path.GetTempPath(), "dbstudio-fb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "full"));
            Directory.CreateDirectory(Path.Combine(folder, "empty"));
            File.WriteAllText(Path.Combine(folder, "full", "inner.sql"), "select 0;");
            File.WriteAllText(Path.Combine(folder, "a.sql"), "select 1;");
            File.WriteAllText(Path.Combine(folder, "b.sql"), "select 2;");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a script");
            return folder;
        }

        [Fact]
        public void ExpandedFolderShowsSubfoldersAndOnlySqlFilesAndHoverShowsTheText()
        {
            string folder = MakeFolder();
            // The view is read from a private field of the main form by name, so renaming that
            // field breaks this test.
            FileBrowserView view = TestEnvironment.Field<FileBrowserView>(TestEnvironment.MainForm, "_fileBrowserView");
            DirectoryNode node = TestEnvironment.Invoke(() =>
            {
                DirectoryNode n = new DirectoryNode("temp", folder);
                view.Nodes.Add(n);
                // Prepare and Expand run inside Invoke because the tree belongs to the UI thread.
                n.Prepare();
                n.Expand();
                return n;
            });
            try
            {
                TreeNode full = TestEnvironment.Invoke(() => node.Nodes.Cast<TreeNode>().First(n => n.Text == "full"));
                // The contents of subfolders arrive after Expand returns, so the test polls until
                // "full" shows its one file before checking the listing.
                TestEnvironment.WaitUntil(() => full.Nodes.Count == 1);
                TestEnvironment.Invoke(() =>
                {
                    // notes.txt is missing from the sorted names, so the listing holds folders and
                    // .sql files only.
                    Assert.Equal(new[] { "a.sql", "b.sql", "empty", "full" }, node.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
                    Assert.Empty(node.Nodes.Cast<TreeNode>().First(n => n.Text == "empty").Nodes);
                    Assert.All(node.Nodes.OfType<FileNode>(), f => Assert.Equal(Path.Combine(folder, f.Text), f.FileName));
                    Assert.True(view.ImageList.Images.ContainsKey(node.Nodes.OfType<FileNode>().First().ImageKey));
                    // A name with an upper-case extension also gets an image key that exists in
                    // the view's image list.
                    Assert.True(view.ImageList.Images.ContainsKey(new FileNode("X.SQL", Path.Combine(folder, "X.SQL")).ImageKey));
                });

                FileNode b = TestEnvironment.Invoke(() => node.Nodes.OfType<FileNode>().First(f => f.Text == "b.sql"));
                // OnNodeMouseHover is protected, so it is called by reflection to act as a hover
                // over b.sql.
                TestEnvironment.Invoke(() => typeof(TreeView).GetMethod("OnNodeMouseHover", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(view, new object[] { new TreeNodeMouseHoverEventArgs(b) }));
                // The node is swapped for a copy that has the text, so the tooltip shows at once.
                TestEnvironment.WaitUntil(() => node.Nodes.OfType<FileNode>().Any(f => f != b && f.FileName == b.FileName && f.ToolTipText == "select 2;"));
            }
            finally
            {
                // These clean-up steps run even when an assertion fails: the node is removed on
                // the UI thread, then the folder is deleted with its contents.
                TestEnvironment.Invoke(() => node.Remove());
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ContextMenuOpenAndDroppedFolderOpenQueryWindows()
        {
            string folder = MakeFolder();
            MainForm mainForm = TestEnvironment.MainForm;
            // The file node is built directly instead of being found by expanding a folder. The
            // directory node is used only for its drag data.
            FileNode file = new FileNode("inner.sql", Path.Combine(folder, "full", "inner.sql"));
            DirectoryNode dir = new DirectoryNode(Path.GetFileName(folder), folder);
            try
            {
                QueryForm opened = TestEnvironment.Invoke(() =>
                {
                    TestEnvironment.Field<FileBrowserView>(mainForm, "_fileBrowserView").Nodes.Add(file);
                    // The first item of the node's context menu opens the file. The window is then
                    // found by its FilePath, and Single fails if there is none or more than one.
                    file.ContextMenuStrip.Items[0].PerformClick();
                    return mainForm.QueryForms.Single(q => q.FilePath == file.FileName);
                });
                Assert.Equal("select 0;", TestEnvironment.Invoke(() => opened.Editor.Text));

                // OnDragDrop is protected. Calling it on the dock panel with the directory node's
                // drag data acts as dropping the folder on the window.
                TestEnvironment.Invoke(() => typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TestEnvironment.Field<DockPanel>(mainForm, "dockPanel"),
                    new object[] { new DragEventArgs(new DataObject(dir.DragDropData), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) }));
                string[] paths = TestEnvironment.Invoke(() => mainForm.QueryForms.Select(q => q.FilePath).Where(p => p != null && p.StartsWith(folder)).OrderBy(p => p).ToArray());
                // The drop adds windows for a.sql and b.sql only, so the sorted paths hold exactly
                // three entries, the third being inner.sql from the context menu.
                Assert.Equal(new[] { Path.Combine(folder, "a.sql"), Path.Combine(folder, "b.sql"), file.FileName }, paths);
            }
            finally
            {
                TestEnvironment.Invoke(() =>
                {
                    file.Remove();
                    // Every query window opened from the temporary folder is closed, so no window
                    // from this test stays in the main form.
                    foreach (QueryForm q in mainForm.QueryForms.Where(q => q.FilePath != null && q.FilePath.StartsWith(folder)))
                        q.Close();
                });
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FixedDrivesOptionRebuildsTheTreeWithExistingFoldersAndMatchingDrives()
        {
            FileBrowserView view = TestEnvironment.Field<FileBrowserView>(TestEnvironment.MainForm, "_fileBrowserView");
            bool original = FileBrowserOptions.ShowFixedDrivesOnly;
            try
            {
                // The option is flipped first and then set back, so both values are checked and
                // the second pass leaves it as the test found it.
                foreach (bool fixedOnly in new[] { !original, original })
                {
                    TreeNode before = TestEnvironment.Invoke(() => view.Nodes[0]);
                    TestEnvironment.Invoke(() =>
                    {
                        FileBrowserOptionsPanel panel = new FileBrowserOptionsPanel();
                        TestEnvironment.Field<CheckBox>(panel, "chkShowFixedDrivesOnly").Checked = fixedOnly;
                        // SaveContents applies the checkbox, and the asserts below show that this
                        // replaces the root node and expands the new one.
                        panel.SaveContents();
                    });
                    TestEnvironment.Invoke(() =>
                    {
                        Assert.Single(view.Nodes);
                        TreeNode root = view.Nodes[0];
                        Assert.NotSame(before, root);
                        Assert.True(root.IsExpanded);
                        // A Desktop or Documents node is expected only for those folders that
                        // exist on the machine running the test.
                        int folders = new[] { Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolder.Personal }
                            .Count(f => Directory.Exists(Environment.GetFolderPath(f)));
                        Assert.Equal(folders, root.Nodes.OfType<SpecialDirectoryNode>().Count());
                        // With fixedOnly false every drive counts, and with true only fixed
                        // drives.
                        Assert.Equal(DriveInfo.GetDrives().Count(d => !fixedOnly || d.DriveType == DriveType.Fixed), root.Nodes.OfType<DriveNode>().Count());
                    });
                }
            }
            finally
            {
                // The option is restored even when an assertion fails partway through the loop.
                TestEnvironment.Invoke(() => FileBrowserOptions.ShowFixedDrivesOnly = original);
            }
        }
    }
}
