// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Gui.CompletionWindow
{
   /// <summary>One entry of a completion list.</summary>
   public interface ICompletionData
   {
      string Text { get; set; }
      /// <summary>Puts the entry in at the caret; key is the key that chose it.</summary>
      bool InsertAction(TextArea textArea, char key);
   }

   /// <summary>Gives the entries of a completion list and inserts the chosen one.</summary>
   public interface ICompletionDataProvider
   {
      /// <summary>When not empty, the entry first selected is the first one starting with this text.</summary>
      string PreSelection { get; }
      ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped);
      /// <summary>Inserts data at insertionOffset, where the caret is; the typed part of the word is already removed.</summary>
      bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key);
   }

   public class DefaultCompletionData : ICompletionData
   {
      protected string description;
      protected int imageIndex;
      string substitutionText;

      public DefaultCompletionData() : this(string.Empty, null, string.Empty, -1, false) { }
      public DefaultCompletionData(string text) : this(text, null, string.Empty, -1, false) { }
      public DefaultCompletionData(string text, string description, int imageIndex) : this(text, null, description, imageIndex, false) { }

      public DefaultCompletionData(string text, string substitutionText, string description, int imageIndex, bool requireDelimiter)
      {
         Text = text;
         this.substitutionText = substitutionText;
         this.description = description;
         this.imageIndex = imageIndex;
      }

      /// <summary>What the list shows.</summary>
      public string Text { get; set; }

      /// <summary>What is inserted; the Text when not set.</summary>
      public string SubstitutionText
      {
         get { return string.IsNullOrEmpty(substitutionText) ? Text : substitutionText; }
         set { substitutionText = value; }
      }

      public virtual bool InsertAction(TextArea textArea, char key)
      {
         textArea.InsertString(SubstitutionText);
         return false;
      }

      public override string ToString() { return Text; }
   }

   /// <summary>
   /// A borderless list shown at the caret. Typing stays in the editor: the list follows the word being typed
   /// after the caret moves, and it takes Up, Down, PageUp, PageDown, Enter, Tab and Escape from the text area.
   /// </summary>
   public class CodeCompletionWindow : Form
   {
      const int VisibleRows = 10;
      readonly ICompletionDataProvider provider;
      readonly TextArea textArea;
      readonly ListBox listBox = new ListBox();
      readonly int wordStart;
      bool closing;

      /// <summary>Shows the provider's entries at the caret; null when it has none.</summary>
      public static CodeCompletionWindow ShowCompletionWindow(Form parent, TextEditorControl control, string fileName,
                                                              ICompletionDataProvider provider, char firstChar)
      {
         TextArea textArea = control.ActiveTextAreaControl.TextArea;
         if (textArea.CompletionWindow != null) textArea.CompletionWindow.CloseWindow(); // one list per text area
         ICompletionData[] data = provider.GenerateCompletionData(fileName, textArea, firstChar);
         if (data == null || data.Length == 0) return null;
         var window = new CodeCompletionWindow(provider, textArea, data, firstChar);
         textArea.CompletionWindow = window;
         Control host = control;
         while (host.Parent != null) host = host.Parent;
         if (host == control) host = parent;
         if (host != null) window.ShowIn(host);
         return window;
      }

      CodeCompletionWindow(ICompletionDataProvider provider, TextArea textArea, ICompletionData[] data, char firstChar)
      {
         this.provider = provider;
         this.textArea = textArea;
         TopLevel = false;
         FormBorderStyle = FormBorderStyle.None;
         ShowInTaskbar = false;
         listBox.Dock = DockStyle.Fill;
         listBox.IntegralHeight = false;
         listBox.TabStop = false;
         listBox.DoubleClick += (s, e) => InsertSelected('\0');
         listBox.MouseUp += (s, e) => { if (!IsDisposed) textArea.Focus(); };
         Controls.Add(listBox);
         listBox.Items.AddRange(data.OrderBy(d => d.Text, StringComparer.OrdinalIgnoreCase).ToArray<object>());
         ClientSize = new Size(280, Math.Min(VisibleRows, data.Length) * listBox.ItemHeight + 4);

         // The first character is typed now and inserted after the list opens; with Ctrl (Ctrl+Space) it is
         // already in the text.
         int caret = textArea.Caret.Offset;
         bool pending = (ModifierKeys & Keys.Control) == 0;
         wordStart = pending && !TextUtilities.IsWordChar(firstChar) ? caret + 1 : TextUtilities.FindWordStart(textArea.Document, caret);
         string word = wordStart <= caret ? textArea.Document.GetText(wordStart, caret - wordStart) : string.Empty;
         if (pending && TextUtilities.IsWordChar(firstChar)) word += firstChar;
         if (!string.IsNullOrEmpty(provider.PreSelection)) word = provider.PreSelection;
         SelectFirstMatch(word);

         textArea.KeyDown += TextAreaKeyDown;
         textArea.Caret.PositionChanged += CaretPositionChanged;
      }

      void ShowIn(Control host)
      {
         Point caret = textArea.CaretPoint;
         caret.Offset(0, textArea.LineHeight);
         Point p = host.PointToClient(textArea.PointToScreen(caret));
         if (p.Y + Height > host.ClientSize.Height) p.Y = Math.Max(0, p.Y - textArea.LineHeight - Height);
         p.X = Math.Max(0, Math.Min(p.X, host.ClientSize.Width - Width));
         Location = p;
         host.Controls.Add(this);
         BringToFront();
         Show();
         textArea.Focus();
      }

      void SelectFirstMatch(string word)
      {
         for (int i = 0; i < listBox.Items.Count; i++)
         {
            if (((ICompletionData)listBox.Items[i]).Text.StartsWith(word, StringComparison.OrdinalIgnoreCase))
            {
               listBox.SelectedIndex = i;
               return;
            }
         }
         listBox.SelectedIndex = -1;
      }

      /// <summary>
      /// Called by the editor with each typed character before it is inserted. A word character is left to the
      /// editor (the list then follows the word); any other character closes the list. Always false: the
      /// character is still inserted.
      /// </summary>
      public bool ProcessKeyEvent(char ch)
      {
         if (!TextUtilities.IsWordChar(ch)) CloseWindow();
         return false;
      }

      public void HandleMouseWheel(MouseEventArgs e)
      {
         listBox.TopIndex = Math.Max(0, listBox.TopIndex - Math.Sign(e.Delta) * 3);
      }

      void CaretPositionChanged(object sender, EventArgs e)
      {
         int caret = textArea.Caret.Offset;
         string word = caret >= wordStart ? textArea.Document.GetText(wordStart, caret - wordStart) : null;
         if (word == null || word.Any(c => !TextUtilities.IsWordChar(c))) CloseWindow();
         else SelectFirstMatch(word);
      }

      void TextAreaKeyDown(object sender, KeyEventArgs e)
      {
         int count = listBox.Items.Count;
         switch (e.KeyCode)
         {
            case Keys.Up: case Keys.Down: case Keys.PageUp: case Keys.PageDown:
               int step = e.KeyCode == Keys.Up ? -1 : e.KeyCode == Keys.Down ? 1 : e.KeyCode == Keys.PageUp ? -VisibleRows : VisibleRows;
               listBox.SelectedIndex = Math.Max(0, Math.Min(count - 1, listBox.SelectedIndex + step));
               break;
            case Keys.Enter: case Keys.Tab:
               if (listBox.SelectedIndex < 0)
               {
                  CloseWindow();
                  return;
               }
               InsertSelected(e.KeyCode == Keys.Enter ? '\n' : '\t');
               break;
            case Keys.Escape:
               CloseWindow();
               break;
            default:
               return;
         }
         e.Handled = true;
         e.SuppressKeyPress = true;
      }

      void InsertSelected(char key)
      {
         var data = listBox.SelectedItem as ICompletionData;
         if (data == null || closing) return;
         Unhook();
         IDocument document = textArea.Document;
         int caret = textArea.Caret.Offset, start = Math.Min(wordStart, caret);
         document.UndoStack.StartUndoGroup();
         try
         {
            textArea.SelectionManager.ClearSelection();
            document.Remove(start, caret - start);
            textArea.Caret.Offset = start;
            provider.InsertAction(data, textArea, start, key);
         }
         finally
         {
            document.UndoStack.EndUndoGroup();
         }
         CloseWindow();
      }

      void Unhook()
      {
         if (textArea.CompletionWindow == this) textArea.CompletionWindow = null;
         textArea.KeyDown -= TextAreaKeyDown;
         textArea.Caret.PositionChanged -= CaretPositionChanged;
      }

      /// <summary>Raises Closed, then disposes the window; the editor keeps the focus.</summary>
      internal void CloseWindow()
      {
         if (closing) return;
         closing = true;
         Unhook();
         OnClosed(EventArgs.Empty);
         if (!IsDisposed) Dispose();
         textArea.Focus();
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing) Unhook();
         base.Dispose(disposing);
      }
   }
}
