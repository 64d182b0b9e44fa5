using System.Drawing;
using System.Windows.Forms;

namespace DbStudio.Gui
{
    /// <summary>
    /// Borderless start-up window showing the product title and version until the main window is
    /// ready.
    /// </summary>
    internal class SplashScreenForm : Form
    {
        public SplashScreenForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Size = new Size(400, 160);
            this.BackColor = Color.FromArgb(60, 120, 180);
            this.ForeColor = Color.White;

            Label title = new Label();
            title.Text = ApplicationEx.ProductTitle;
            title.Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold);
            title.SetBounds(20, 35, 360, 40);

            Label version = new Label();
            version.Text = "Version " + RevisionClass.FullVersion + "\n" + ApplicationEx.TargetDatabase;
            version.SetBounds(22, 85, 360, 40);

            this.Controls.Add(title);
            this.Controls.Add(version);
        }

        /// <summary>
        /// The splash is shown before the message loop runs, so it paints itself when it appears.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (value)
                Application.DoEvents();
        }
    }
}
