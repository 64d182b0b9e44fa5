/*
 * Builds a dialog that reports one exception and hooks it to the UI-thread and app-domain
 * unhandled exception events. Each report opens a new modal form, and the terminating flag decides
 * whether the user gets Continue and Exit or only Close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbStudio.Gui
{
    /// <summary>
    /// Shows an unhandled exception: its message and its full details. When the exception ends the
    /// program the only choice is to close; otherwise the user may continue.
    /// </summary>
    internal class ExceptionForm : Form
    {
        public ExceptionForm(Exception ex, string message, bool terminating)
        {
            this.Text = ApplicationEx.ProductTitle + " - Error";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Size = new Size(600, 420);
            this.MinimizeBox = false;

            Label lblMessage = new Label();
            // The caller's message sits above the exception's own message; the full text with the
            // stack trace goes in the box below.
            lblMessage.Text = message + Environment.NewLine + ex.Message;
            lblMessage.SetBounds(12, 12, 560, 48);
            lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            TextBox txtDetails = new TextBox();
            txtDetails.Multiline = true;
            txtDetails.ReadOnly = true;
            txtDetails.ScrollBars = ScrollBars.Both;
            txtDetails.WordWrap = false;
            txtDetails.Text = ex.ToString();
            txtDetails.SetBounds(12, 64, 560, 270);
            txtDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button btnClose = new Button();
            // For a terminating exception the runtime ends the process once the handlers return,
            // so the button can only close the form.
            btnClose.Text = terminating ? "Close" : "Continue";
            btnClose.SetBounds(497, 344, 75, 23);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (sender, e) => this.Close();
            this.AcceptButton = btnClose;

            this.Controls.Add(lblMessage);
            this.Controls.Add(txtDetails);
            this.Controls.Add(btnClose);

            if (!terminating)
            {
                Button btnExit = new Button();
                btnExit.Text = "Exit";
                btnExit.SetBounds(416, 344, 75, 23);
                btnExit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                // Application.Exit closes every open form, this dialog included, and ends the
                // message loop.
                btnExit.Click += (sender, e) => Application.Exit();
                this.Controls.Add(btnExit);
            }
        }

        /// <summary>
        /// Exceptions of the UI thread and of the app domain are shown in this form instead of the
        /// runtime's own report.
        /// </summary>
        internal static void RegisterExceptionFormForUnhandledExceptions()
        {
            // CatchException sends UI-thread exceptions to ThreadException instead of the
            // app-domain event; WinForms accepts this call only before the first window is
            // created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => ShowException(e.Exception, "Unhandled exception", false);
            // ExceptionObject need not be an Exception, so anything else is wrapped in one that
            // carries its text.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                ShowException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)), "Unhandled exception", e.IsTerminating);
        }

        private static void ShowException(Exception ex, string message, bool terminating)
        {
            // ShowDialog blocks until the form closes; the using block then disposes it.
            using (ExceptionForm form = new ExceptionForm(ex, message, terminating))
            {
                form.ShowDialog();
            }
        }
    }
}
