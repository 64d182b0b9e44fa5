/*
 * Checks that the main window came up as startup leaves it: shown, the EULA accepted with a
 * recorded time, the errors pane docked at the bottom and the dashboard opened as a document of
 * the dock panel.
 */
using System.Linq;
using DbStudio.Core;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 1: the start.</summary>
    public class StartTests
    {
        public StartTests()
        {
            TestEnvironment.Start();
        }

        [Fact]
        public void MainFormStartsBehindTheAcceptedEulaWithTheErrorsPaneDocked()
        {
            MainForm mainForm = TestEnvironment.MainForm;
            TestEnvironment.Invoke(() =>
            {
                Assert.True(mainForm.Visible);
                Assert.True(EulaOptions.IsEulaAccepted);
                Assert.NotEqual(string.Empty, EulaOptions.EulaAcceptedDateTime);
                Assert.Equal(DockState.DockBottom, mainForm.ErrorForm.DockState);
                // Both the dashboard form and the dock panel are private fields read by
                // reflection; the dashboard must be among the panel's documents.
                Assert.Contains(TestEnvironment.Field<DashboardForm>(mainForm, "_dashboardForm"),
                    TestEnvironment.Field<DockPanel>(mainForm, "dockPanel").Documents.Cast<object>());
            });
        }
    }
}
