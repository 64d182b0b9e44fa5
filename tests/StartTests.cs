using System.Drawing;
using System.IO;
using System.Linq;
using DbStudio.Core;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 1: the start, the stored properties and the password encryption.</summary>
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
                Assert.Contains(mainForm.DashboardForm, mainForm.DockPanel.Documents.Cast<object>());
            });
        }

        [Fact]
        public void PropertiesOfEachStoredTypeSurviveSaveAndANewLoad()
        {
            Core.Properties properties = PropertyService.Get("StartTests", new Core.Properties());
            string changedKey = null;
            properties.PropertyChanged += (s, e) => changedKey = e.Key;
            properties.Set("Int", 42);
            Assert.Equal("Int", changedKey);
            properties.Set("Bool", true);
            properties.Set("String", "a|b");
            properties.Set("Font", new Font("Courier New", 12f, FontStyle.Bold));
            TestEnvironment.ReloadProperties(() =>
            {
                Core.Properties loaded = PropertyService.Get("StartTests", new Core.Properties());
                changedKey = null;
                loaded.PropertyChanged += (s, e) => changedKey = e.Key;
                loaded.Set("Int", 42);

                Assert.Null(changedKey);
                Assert.Equal(42, loaded.Get("Int", 0));
                Assert.True(loaded.Get("Bool", false));
                Assert.Equal("a|b", loaded.Get("String", string.Empty));
                Font font = loaded.Get<Font>("Font", null);
                Assert.Equal(12f, font.Size);
                Assert.True(font.Bold);
                Assert.Equal(7, loaded.Get("Missing", 7));
            });
        }

        [Fact]
        public void CryptoServiceRoundTripsAndHidesThePassword()
        {
            string cipher = CryptoService.Encrypt("secret password", CryptoService.Key);

            Assert.DoesNotContain("secret", cipher);
            Assert.NotEqual(cipher, CryptoService.Encrypt("secret password", CryptoService.Key));
            Assert.Equal("secret password", CryptoService.Decrypt(cipher, CryptoService.Key));
            Assert.ThrowsAny<System.Exception>(() => CryptoService.Decrypt(cipher, "another key"));
        }
    }
}
