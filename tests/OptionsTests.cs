/*
 * Tests of the options dialog, opened the way the menu opens it, with values changed through its
 * controls and committed by OK or Cancel. The constructor records the three options a test may
 * change, and Dispose puts them back and saves, so the property file ends as it began. Saved reads
 * the property file from disk again, which shows what a fresh start would load rather than the
 * values held in memory.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DbStudio.Core;
using DbStudio.Gui;
using DbStudio.Gui.Options;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 9: the options dialog as Tools → Options opens it, and what its options do.</summary>
    public class OptionsTests : IDisposable
    {
        private readonly int _previewRows;
        private readonly Font _font;
        private readonly int _commandTimeout;

        public OptionsTests()
        {
            TestEnvironment.Start();
            _previewRows = DashboardOptions.PreviewRows;
            _font = EditorOptions.Font;
            _commandTimeout = ConnectionOptions.CommandTimeout;
        }

        public void Dispose()
        {
            DashboardOptions.PreviewRows = _previewRows;
            EditorOptions.Font = _font;
            ConnectionOptions.CommandTimeout = _commandTimeout;
            // Saving after the restore writes the old values back over those the OK test stored.
            PropertyService.Save();
        }

        /// <summary>Opens the dialog as the menu does, changes it on the UI thread and presses a button.</summary>
        private static void UseOptions(Action<OptionsForm> change, string button)
        {
            MainForm mainForm = TestEnvironment.MainForm;
            // ShowOptions is queued with BeginInvoke so the test thread is not held while the
            // dialog is open, and the wait that follows finds the dialog once it is visible.
            mainForm.BeginInvoke(new Action(mainForm.ShowOptions));
            TestEnvironment.WaitUntil(() => Application.OpenForms.OfType<OptionsForm>().Any(f => f.Visible));
            TestEnvironment.Invoke(() =>
            {
                OptionsForm form = Application.OpenForms.OfType<OptionsForm>().Single();
                change(form);
                // Buttons are found by their caption, so "OK" and "Cancel" must match the button
                // text exactly.
                form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            });
            // Waiting until no options form remains means the button's work has finished before
            // the caller reads any stored value.
            TestEnvironment.WaitUntil(() => !Application.OpenForms.OfType<OptionsForm>().Any());
        }

        private static T Control<T>(OptionsForm form, string name) where T : Control
        {
            // The control is looked up by name in whichever panel of the dialog holds it; Single
            // fails if no panel, or more than one, has that name.
            return (T)TestEnvironment.Field<BaseOptionsPanel[]>(form, "_panels").Single(p => p.Controls.ContainsKey(name)).Controls[name];
        }

        /// <summary>The stored properties as the next start loads them.</summary>
        private static Core.Properties Saved(string key)
        {
            XmlDocument document = new XmlDocument();
            // The path of the property file is read from a private static field of PropertyService
            // by reflection.
            document.Load((string)typeof(PropertyService).GetField("propertyFile", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            return Core.Properties.ReadProperties(document.DocumentElement).Get(key, new Core.Properties());
        }

        [Fact]
        public void OkSavesTheChangedPanelsAndCancelKeepsTheOldValue()
        {
            // Taking 7 or 8, whichever differs from the current value, makes sure that OK really
            // changes the option.
            int rows = DashboardOptions.PreviewRows == 7 ? 8 : 7;
            UseOptions(form =>
            {
                Assert.Equal(DashboardOptions.PreviewRows, (int)Control<NumericUpDown>(form, "numPreviewRows").Value);
                Control<NumericUpDown>(form, "numPreviewRows").Value = rows;
                Control<ComboBox>(form, "cboFontSize").Text = "14";
                // One digit typed over the box's text.
                Control<NumericUpDown>(form, "numCommandTimeout").Controls.OfType<TextBox>().Single().Text = "3";
            }, "OK");

            Assert.Equal(rows, Saved("DashboardOptions").Get("PreviewRows", 0));
            Assert.Equal(3, Saved("ConnectionOptions").Get("CommandTimeout", 0));
            Assert.Equal(14f, Saved("EditorOptions").Get<Font>("Font", null).Size);
            // A query window built after OK takes its editor font from the saved option, so its
            // font size is 14.
            Assert.Equal(14f, TestEnvironment.Invoke(() => { using (QueryForm query = new QueryForm(null)) return query.Editor.TextEditorProperties.Font.Size; }));

            // Cancel discards the change to rows + 1, both in memory and in the file.
            UseOptions(form => Control<NumericUpDown>(form, "numPreviewRows").Value = rows + 1, "Cancel");

            Assert.Equal(rows, DashboardOptions.PreviewRows);
            Assert.Equal(rows, Saved("DashboardOptions").Get("PreviewRows", 0));
        }

        [Fact]
        public void AskBeforeClosingAnsweredNoKeepsTheMainWindowOpen()
        {
            MainForm mainForm = TestEnvironment.MainForm;
            // The question is any open form other than the main window whose caption is the
            // product title.
            Func<Form> question = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != mainForm && f.Text == ApplicationEx.ProductTitle);
            bool ask = GeneralOptions.AskBeforeClosing;
            GeneralOptions.AskBeforeClosing = true;
            try
            {
                // Close is queued on the UI thread so that the test thread stays free to answer
                // the question.
                mainForm.BeginInvoke(new Action(mainForm.Close));
                TestEnvironment.WaitUntil(() => question() != null);
                // Setting DialogResult to No closes the question as if that button had been
                // pressed.
                TestEnvironment.Invoke(() => question().DialogResult = DialogResult.No);
                TestEnvironment.WaitUntil(() => question() == null);

                Assert.True(TestEnvironment.Invoke(() => mainForm.Visible && !mainForm.IsDisposed));
            }
            finally
            {
                GeneralOptions.AskBeforeClosing = ask;
                // If a failure leaves the question open, answering No closes it while the main
                // window stays open.
                TestEnvironment.Invoke(() => { if (question() != null) question().DialogResult = DialogResult.No; });
            }
        }
    }
}
