using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbStudio.TextEditor
{
   /// <summary>
   /// The find dialog of an editor. Find Next (Enter, or F3 in the editor) selects the next match after the
   /// current index and wraps to the start of the text; closing only hides it, so the text is kept for F3.
   /// </summary>
   internal class FindForm : Form
   {
      private readonly DbStudioEditorControl _editor;
      private readonly TextBox _txtFind = new TextBox();
      private readonly CheckBox _chkMatchCase = new CheckBox();
      private readonly Label _lblStatus = new Label();
      private int _currentIndex;

      public FindForm(DbStudioEditorControl editor)
      {
         _editor = editor;

         Text = "Find";
         FormBorderStyle = FormBorderStyle.FixedToolWindow;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         ClientSize = new Size(360, 92);

         var lblFind = new Label { Text = "Find what:", Location = new Point(8, 11), AutoSize = true };
         _txtFind.SetBounds(76, 8, 190, 20);
         _chkMatchCase.Text = "Match case";
         _chkMatchCase.SetBounds(76, 36, 120, 20);
         _lblStatus.SetBounds(8, 66, 260, 20);

         var btnFindNext = new Button { Text = "Find Next" };
         btnFindNext.SetBounds(276, 7, 76, 24);
         btnFindNext.Click += (sender, e) => FindNext();

         var btnClose = new Button { Text = "Close" };
         btnClose.SetBounds(276, 37, 76, 24);
         btnClose.Click += (sender, e) => Hide();

         Controls.AddRange(new Control[] { lblFind, _txtFind, _chkMatchCase, _lblStatus, btnFindNext, btnClose });
         AcceptButton = btnFindNext;
         CancelButton = btnClose;
      }

      public void SetText(string text)
      {
         _txtFind.Text = text;
      }

      /// <summary>The offset the next search starts at.</summary>
      public int CurrentIndex
      {
         set { _currentIndex = value; }
      }

      public void FindNext()
      {
         string what = _txtFind.Text;
         if (what.Length == 0)
         {
            return;
         }

         string text = _editor.Text;
         StringComparison comparison = _chkMatchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
         int start = Math.Max(0, Math.Min(_currentIndex, text.Length));
         int index = text.IndexOf(what, start, comparison);
         bool wrapped = false;
         if (index < 0 && start > 0)
         {
            index = text.IndexOf(what, 0, comparison);
            wrapped = index >= 0;
         }
         if (index < 0)
         {
            _lblStatus.Text = string.Format("\"{0}\" was not found.", what);
            return;
         }

         // The caret goes to the end of the match, so the view scrolls to it and the next search starts there.
         _editor.ActiveTextAreaControl.Caret.Offset = index + what.Length;
         _editor.Select(index, what.Length);
         _editor.ActiveTextAreaControl.TextArea.ScrollToCaret();
         _currentIndex = index + what.Length;
         _lblStatus.Text = wrapped ? "Passed the end; searched from the start." : string.Empty;
      }

      protected override void OnActivated(EventArgs e)
      {
         base.OnActivated(e);
         _txtFind.Focus();
         _txtFind.SelectAll();
      }

      protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         // Once hidden, typing and F3 go back to the editor.
         if (!Visible && _editor.FindForm() != null)
         {
            _editor.FindForm().Activate();
            _editor.ActiveTextAreaControl.TextArea.Focus();
         }
      }

      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         base.OnFormClosing(e);
         // The editor keeps this form for F3, so closing it by the user only hides it.
         if (e.CloseReason == CloseReason.UserClosing)
         {
            e.Cancel = true;
            Hide();
         }
      }
   }
}
