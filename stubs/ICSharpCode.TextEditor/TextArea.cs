// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
   /// <summary>Raised with each typed character before it is inserted; returning true swallows it.</summary>
   public delegate bool KeyEventHandler(char ch);

   /// <summary>
   /// The control that shows and edits the document: it paints the visible lines in the colours of the
   /// document's highlighting strategy, with the selection and the caret, and handles keys and the mouse.
   /// </summary>
   public class TextArea : Control
   {
      /// <summary>
      /// The stub draws no gutter: only this fixed margin of pixels lies left of the text, while
      /// the library's text area puts line numbers, an icon bar and fold markers there.
      /// </summary>
      const int LeftMargin = 4;
      static readonly StringFormat Typographic = StringFormat.GenericTypographic;
      readonly TextEditorControl motherTextEditorControl;
      readonly TextAreaControl motherTextAreaControl;
      int updateLevel, firstLine, firstColumn, lineHeight = 16;
      float charWidth = 8;
      int desiredColumn = -1, dragAnchor = -1, bracket = -1, matchingBracket = -1;
      int maxLineWidth, maxLineWidthVersion = -1;

      internal TextArea(TextEditorControl motherTextEditorControl, TextAreaControl motherTextAreaControl)
      {
         this.motherTextEditorControl = motherTextEditorControl;
         this.motherTextAreaControl = motherTextAreaControl;
         SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                  | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
         BackColor = SystemColors.Window;
         ForeColor = SystemColors.WindowText;
         Cursor = Cursors.IBeam;
         TabStop = true;
         AllowDrop = true;
         AutoClearSelection = true;
         Caret = new Caret(this);
         SelectionManager = new SelectionManager(Document);
         ClipboardHandler = new TextAreaClipboardHandler();
         Caret.PositionChanged += (s, e) => UpdateMatchingBracket();
         SelectionManager.SelectionChanged += (s, e) => Repaint();
         Doc.Changed += DocumentChanged;
         Doc.UpdateRequested += Repaint;
         OptionsChanged();
      }

      /// <summary>Raised with each typed character before it is inserted; a handler returning true swallows it.</summary>
      public event KeyEventHandler KeyEventHandler;

      public IDocument Document { get { return motherTextEditorControl.Document; } }
      internal DefaultDocument Doc { get { return (DefaultDocument)motherTextEditorControl.Document; } }
      public ITextEditorProperties TextEditorProperties { get { return Document.TextEditorProperties; } }
      public Caret Caret { get; private set; }
      public SelectionManager SelectionManager { get; private set; }
      public TextAreaClipboardHandler ClipboardHandler { get; private set; }
      public TextEditorControl MotherTextEditorControl { get { return motherTextEditorControl; } }

      /// <summary>Kept for callers that set a selection from code; the caret keys and clicks always replace the selection.</summary>
      public bool AutoClearSelection { get; set; }

      /// <summary>The completion list open on this text area, if any.</summary>
      internal Gui.CompletionWindow.CodeCompletionWindow CompletionWindow { get; set; }

      internal int LineHeight { get { return lineHeight; } }
      internal int VisibleLineCount { get { return Math.Max(1, ClientSize.Height / lineHeight); } }
      internal int VisibleColumnCount { get { return Math.Max(1, (int)((ClientSize.Width - LeftMargin) / charWidth)); } }

      internal int FirstLine
      {
         get { return firstLine; }
         set
         {
            value = Math.Max(0, Math.Min(value, Document.TotalNumberOfLines - 1));
            if (value == firstLine) return;
            firstLine = value;
            motherTextAreaControl.AdjustScrollBars();
            Invalidate();
         }
      }

      internal int FirstColumn
      {
         get { return firstColumn; }
         set
         {
            value = Math.Max(0, Math.Min(value, MaxLineWidth));
            if (value == firstColumn) return;
            firstColumn = value;
            motherTextAreaControl.AdjustScrollBars();
            Invalidate();
         }
      }

      /// <summary>The width of the longest line, in columns.</summary>
      internal int MaxLineWidth
      {
         get
         {
            if (maxLineWidthVersion != Doc.Version)
            {
               maxLineWidth = 0;
               for (int i = 0; i < Document.TotalNumberOfLines; i++)
                  maxLineWidth = Math.Max(maxLineWidth, VisualColumns(LineText(i))[LineText(i).Length]);
               maxLineWidthVersion = Doc.Version;
            }
            return maxLineWidth;
         }
      }

      internal void OptionsChanged()
      {
         Font font = TextEditorProperties.Font;
         using (var bitmap = new Bitmap(1, 1))
         using (Graphics g = Graphics.FromImage(bitmap))
         {
            charWidth = g.MeasureString(new string('M', 100), font, PointF.Empty, Typographic).Width / 100f;
         }
         lineHeight = Math.Max(1, font.Height);
         motherTextAreaControl.AdjustScrollBars();
         Invalidate();
      }

      public void BeginUpdate() { updateLevel++; }

      public void EndUpdate()
      {
         if (updateLevel > 0 && --updateLevel == 0)
         {
            motherTextAreaControl.AdjustScrollBars();
            Invalidate();
         }
      }

      void Repaint()
      {
         if (updateLevel == 0) Invalidate();
      }

      void DocumentChanged(int offset, int removed, int inserted)
      {
         SelectionManager.ClearSelection();
         Caret.Adjust(offset, removed, inserted);
         if (updateLevel == 0) motherTextAreaControl.AdjustScrollBars();
         Repaint();
      }

      /// <summary>Puts text at the caret, in place of the selection, and moves the caret after it.</summary>
      public void InsertString(string text)
      {
         if (Document.ReadOnly || (SelectionManager.HasSomethingSelected && SelectionManager.SelectionIsReadonly)) return;
         bool group = SelectionManager.HasSomethingSelected;
         BeginUpdate();
         if (group) Document.UndoStack.StartUndoGroup();
         try
         {
            RemoveSelection();
            Document.Insert(Caret.Offset, text);
         }
         finally
         {
            if (group) Document.UndoStack.EndUndoGroup();
            EndUpdate();
         }
         ScrollToCaret();
      }

      /// <summary>Deletes the selected text, with the caret where it was; false when nothing was selected.</summary>
      bool RemoveSelection()
      {
         if (!SelectionManager.HasSomethingSelected) return false;
         Caret.Offset = SelectionManager.SelectionCollection[0].Offset;
         SelectionManager.RemoveSelectedText();
         return true;
      }

      /// <summary>The range that cut and copy take: the selection, or the caret's line with its delimiter.</summary>
      internal bool GetCopyRange(out int offset, out int length, out bool wholeLine)
      {
         wholeLine = false;
         offset = length = 0;
         if (SelectionManager.HasSomethingSelected)
         {
            offset = SelectionManager.SelectionCollection[0].Offset;
            length = SelectionManager.SelectionCollection[0].Length;
            return true;
         }
         if (!TextEditorProperties.CutCopyWholeLine) return false;
         LineSegment line = Document.GetLineSegment(Caret.Line);
         offset = line.Offset;
         length = line.TotalLength;
         wholeLine = true;
         return length > 0;
      }

      /// <summary>Scrolls as little as possible so that the line is visible.</summary>
      internal void ScrollToLine(int line)
      {
         if (line < firstLine) FirstLine = line;
         else if (line >= firstLine + VisibleLineCount) FirstLine = line - VisibleLineCount + 1;
      }

      public void ScrollToCaret()
      {
         ScrollToLine(Caret.Line);
         int column = VisualColumns(LineText(Caret.Line))[Caret.Column];
         if (column < firstColumn) FirstColumn = column;
         else if (column >= firstColumn + VisibleColumnCount) FirstColumn = column - VisibleColumnCount + 1;
      }

      /// <summary>Finds the bracket matching the one at or before the caret; both are framed when painted.</summary>
      public void UpdateMatchingBracket()
      {
         int offset = Caret.Offset, found = -1, match = -1;
         string text = Document.TextContent;
         if (offset > 0 && "()[]{}".IndexOf(text[offset - 1]) >= 0) found = offset - 1;
         else if (offset < text.Length && "()[]{}".IndexOf(text[offset]) >= 0) found = offset;
         if (found >= 0)
         {
            int kind = "()[]{}".IndexOf(text[found]), step = kind % 2 == 0 ? 1 : -1, depth = 0;
            char open = "()[]{}"[kind - kind % 2], close = "()[]{}"[kind - kind % 2 + 1];
            for (int i = found; i >= 0 && i < text.Length && Math.Abs(i - found) < 100000; i += step)
            {
               if (text[i] == open) depth += step;
               else if (text[i] == close) depth -= step;
               if (depth == 0) { match = i; break; }
            }
         }
         bracket = found;
         matchingBracket = match;
         Repaint();
      }

      internal string LineText(int line)
      {
         LineSegment segment = Document.GetLineSegment(line);
         return Document.GetText(segment.Offset, segment.Length);
      }

      /// <summary>The screen column of each character of a line (and of its end), with tabs expanded.</summary>
      int[] VisualColumns(string line)
      {
         int tab = Math.Max(1, TextEditorProperties.TabIndent), column = 0;
         var columns = new int[line.Length + 1];
         for (int i = 0; i < line.Length; i++)
         {
            columns[i] = column;
            column = line[i] == '\t' ? (column / tab + 1) * tab : column + 1;
         }
         columns[line.Length] = column;
         return columns;
      }

      float X(int visualColumn) { return LeftMargin + (visualColumn - firstColumn) * charWidth; }

      /// <summary>The caret's top-left point in client coordinates.</summary>
      internal Point CaretPoint
      {
         get
         {
            int column = VisualColumns(LineText(Caret.Line))[Caret.Column];
            return new Point((int)X(column), (Caret.Line - firstLine) * lineHeight);
         }
      }

      int OffsetAt(Point p)
      {
         int line = Math.Max(0, Math.Min(firstLine + (int)Math.Floor((double)p.Y / lineHeight), Document.TotalNumberOfLines - 1));
         int[] columns = VisualColumns(LineText(line));
         int best = 0;
         for (int i = 1; i < columns.Length; i++)
            if (Math.Abs(X(columns[i]) - p.X) < Math.Abs(X(columns[best]) - p.X)) best = i;
         return Document.GetLineSegment(line).Offset + best;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         Graphics g = e.Graphics;
         g.Clear(BackColor);
         Font font = TextEditorProperties.Font;
         var strategy = Document.HighlightingStrategy as HighlightingStrategy;
         int selStart = -1, selEnd = -1;
         if (SelectionManager.HasSomethingSelected)
         {
            selStart = SelectionManager.SelectionCollection[0].Offset;
            selEnd = selStart + SelectionManager.SelectionCollection[0].Length;
         }
         int lastLine = Math.Min(Document.TotalNumberOfLines - 1, firstLine + VisibleLineCount);
         for (int line = firstLine; line <= lastLine; line++)
         {
            LineSegment segment = Document.GetLineSegment(line);
            string text = LineText(line);
            int[] columns = VisualColumns(text);
            int y = (line - firstLine) * lineHeight;
            var colors = new Color[text.Length];
            for (int i = 0; i < colors.Length; i++) colors[i] = ForeColor;
            if (strategy != null)
               foreach (ColorSpan span in strategy.GetSpans(this, line))
                  for (int i = span.Start; i < span.Start + span.Length; i++) colors[i] = span.Color;
            if (selStart < segment.Offset + segment.TotalLength && selEnd > segment.Offset)
            {
               int from = Math.Max(selStart - segment.Offset, 0), to = Math.Min(selEnd - segment.Offset, text.Length);
               from = Math.Min(from, text.Length);
               float right = X(columns[to]) + (selEnd > segment.Offset + segment.Length && segment.DelimiterLength > 0 ? charWidth : 0);
               g.FillRectangle(SystemBrushes.Highlight, X(columns[from]), y, right - X(columns[from]), lineHeight);
               for (int i = from; i < to; i++) colors[i] = SystemColors.HighlightText;
            }
            foreach (int b in new[] { bracket, matchingBracket })
               if (b >= segment.Offset && b < segment.Offset + segment.Length && matchingBracket >= 0)
                  g.DrawRectangle(Pens.Gray, X(columns[b - segment.Offset]), y, charWidth, lineHeight - 1);
            // Runs of one colour are drawn at their own columns; white space is skipped. A run ends after an
            // 'f', so that no ligature (ff, fi, fl) narrows the text.
            for (int i = 0; i < text.Length;)
            {
               if (char.IsWhiteSpace(text[i])) { i++; continue; }
               int j = i + 1;
               while (j < text.Length && !char.IsWhiteSpace(text[j]) && colors[j] == colors[i] && text[j - 1] != 'f') j++;
               using (var brush = new SolidBrush(colors[i]))
                  g.DrawString(text.Substring(i, j - i), font, brush, X(columns[i]), y, Typographic);
               i = j;
            }
            // The stub draws the caret here as a two-pixel bar painted with the focused line, not
            // as the blinking system caret the library's text area normally uses.
            if (Focused && line == Caret.Line)
               g.FillRectangle(SystemBrushes.WindowText, X(columns[Caret.Column]), y, 2, lineHeight);
         }
      }

      protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
      protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

      /// <summary>
      /// A double click here only places the caret again, whereas the library's mouse handler
      /// selects the word under the pointer.
      /// </summary>
      protected override void OnMouseDown(MouseEventArgs e)
      {
         base.OnMouseDown(e);
         Focus();
         if (e.Button != MouseButtons.Left) return;
         bool shift = (ModifierKeys & Keys.Shift) != 0;
         int anchor = SelectionAnchor(Caret.Offset);
         MoveCaret(OffsetAt(e.Location), shift);
         dragAnchor = shift ? anchor : Caret.Offset;
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
         base.OnMouseMove(e);
         if (e.Button != MouseButtons.Left || dragAnchor < 0) return;
         Caret.Offset = OffsetAt(e.Location);
         Select(dragAnchor, Caret.Offset);
         ScrollToCaret();
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
         base.OnMouseUp(e);
         dragAnchor = -1;
      }

      protected override void OnMouseWheel(MouseEventArgs e)
      {
         base.OnMouseWheel(e);
         motherTextAreaControl.RaiseMouseWheel(e);
         var handled = e as HandledMouseEventArgs;
         if (handled != null) handled.Handled = true;
      }

      /// <summary>
      /// The stub only hands drag events on to the editor control and inserts nothing itself; the
      /// library's text area has its own drag and drop handler that inserts dropped text and lets
      /// the selection be dragged to move or copy it.
      /// </summary>
      protected override void OnDragEnter(DragEventArgs e)
      {
         e.Effect = DragDropEffects.None;
         if (motherTextEditorControl.AllowDrop) motherTextEditorControl.RaiseDragEnter(e);
      }

      /// <summary>While text can be dropped, the caret follows the pointer, so the drop goes there.</summary>
      protected override void OnDragOver(DragEventArgs e)
      {
         if (!motherTextEditorControl.AllowDrop) return;
         motherTextEditorControl.RaiseDragOver(e);
         if (e.Effect == DragDropEffects.None) return;
         SelectionManager.ClearSelection();
         Caret.Offset = OffsetAt(PointToClient(new Point(e.X, e.Y)));
         Focus();
      }

      protected override void OnDragDrop(DragEventArgs e)
      {
         if (motherTextEditorControl.AllowDrop) motherTextEditorControl.RaiseDragDrop(e);
      }

      protected override void OnDragLeave(EventArgs e)
      {
         if (motherTextEditorControl.AllowDrop) motherTextEditorControl.RaiseDragLeave(e);
      }

      protected override bool IsInputKey(Keys keyData)
      {
         switch (keyData & Keys.KeyCode)
         {
            case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down: case Keys.Home: case Keys.End:
            case Keys.PageUp: case Keys.PageDown: case Keys.Tab: case Keys.Enter: case Keys.Escape:
               return true;
         }
         return base.IsInputKey(keyData);
      }

      /// <summary>Every character is text here, never a mnemonic of the form's menus or buttons.</summary>
      protected override bool IsInputChar(char charCode) { return true; }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         base.OnKeyDown(e);
         if (!e.Handled && !e.Alt) e.Handled = ExecuteKey(e.KeyCode, e.Control, e.Shift);
      }

      protected override void OnKeyPress(KeyPressEventArgs e)
      {
         base.OnKeyPress(e);
         char ch = e.KeyChar;
         if (e.Handled || ch < ' ' || ch == '\x7f' || (ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.Control) return;
         e.Handled = true;
         if (KeyEventHandler != null)
            foreach (KeyEventHandler handler in KeyEventHandler.GetInvocationList())
               if (handler(ch)) return;
         InsertString(ch.ToString());
      }

      /// <summary>
      /// Control with Left or Right still moves by one character here, not by word as in the
      /// library, and this stub has no redo on Ctrl+Y and no overwrite mode toggled by Insert.
      /// </summary>
      bool ExecuteKey(Keys key, bool control, bool shift)
      {
         int offset = Caret.Offset, line = Caret.Line;
         LineSegment segment = Document.GetLineSegment(line);
         bool editable = !Document.ReadOnly;
         switch (key)
         {
            case Keys.Left:
               MoveCaret(offset > 0 && line > 0 && offset == segment.Offset ? Document.GetLineSegment(line - 1).Offset + Document.GetLineSegment(line - 1).Length : Math.Max(0, offset - 1), shift);
               return true;
            case Keys.Right:
               MoveCaret(offset == segment.Offset + segment.Length ? offset + segment.DelimiterLength : offset + 1, shift);
               return true;
            case Keys.Up: MoveLines(-1, shift); return true;
            case Keys.Down: MoveLines(1, shift); return true;
            case Keys.PageUp: MoveLines(-VisibleLineCount, shift); return true;
            case Keys.PageDown: MoveLines(VisibleLineCount, shift); return true;
            case Keys.Home:
               MoveCaret(control ? 0 : segment.Offset, shift);
               return true;
            case Keys.End:
               MoveCaret(control ? Document.TextLength : segment.Offset + segment.Length, shift);
               return true;
            case Keys.Back:
               if (editable && !RemoveSelection() && offset > 0)
               {
                  int length = offset == segment.Offset ? Document.GetLineSegment(line - 1).DelimiterLength : 1;
                  Document.Remove(offset - length, length);
               }
               ScrollToCaret();
               return true;
            case Keys.Delete:
               if (editable && !RemoveSelection() && offset < Document.TextLength)
                  Document.Remove(offset, offset == segment.Offset + segment.Length ? segment.DelimiterLength : 1);
               ScrollToCaret();
               return true;
            // Enter inserts just the line terminator; the library also passes the new line to the
            // document's formatting strategy, which by default carries over the indentation of the
            // line before.
            case Keys.Enter:
               InsertString(TextEditorProperties.LineTerminator);
               return true;
            // A selection across lines is replaced here by one tab or its spaces, and Shift makes
            // no difference, while the library indents the selected lines on Tab and unindents
            // them on Shift+Tab.
            case Keys.Tab:
               int tab = Math.Max(1, TextEditorProperties.TabIndent), column = VisualColumns(LineText(line))[Caret.Column];
               InsertString(TextEditorProperties.ConvertTabsToSpaces ? new string(' ', tab - column % tab) : "\t");
               return true;
         }
         if (!control) return false;
         switch (key)
         {
            case Keys.Z: Undo(); return true;
            case Keys.A:
               SelectionManager.SetSelection(new TextLocation(0, 0), Document.OffsetToPosition(Document.TextLength));
               return true;
            case Keys.C:
            case Keys.X:
               int start, length;
               bool wholeLine;
               if (!GetCopyRange(out start, out length, out wholeLine)) return true;
               Clipboard.SetText(Document.GetText(start, length));
               if (key == Keys.X && editable)
               {
                  SelectionManager.SetSelection(Document.OffsetToPosition(start), Document.OffsetToPosition(start + length));
                  RemoveSelection();
               }
               return true;
            case Keys.V:
               if (Clipboard.ContainsText()) InsertString(Clipboard.GetText());
               return true;
         }
         return false;
      }

      void MoveLines(int lines, bool shift)
      {
         int current = VisualColumns(LineText(Caret.Line))[Caret.Column];
         if (desiredColumn < 0) desiredColumn = current;
         int line = Math.Max(0, Math.Min(Caret.Line + lines, Document.TotalNumberOfLines - 1));
         int[] columns = VisualColumns(LineText(line));
         int column = 0;
         while (column < columns.Length - 1 && columns[column] < desiredColumn) column++;
         int keep = desiredColumn;
         MoveCaret(Document.GetLineSegment(line).Offset + column, shift);
         desiredColumn = keep;
      }

      /// <summary>The fixed end of a selection the caret extends.</summary>
      int SelectionAnchor(int caretOffset)
      {
         if (!SelectionManager.HasSomethingSelected) return caretOffset;
         ISelection s = SelectionManager.SelectionCollection[0];
         return caretOffset == s.Offset ? s.Offset + s.Length : s.Offset;
      }

      void MoveCaret(int offset, bool extendSelection)
      {
         int anchor = SelectionAnchor(Caret.Offset);
         desiredColumn = -1;
         Caret.Offset = offset;
         if (extendSelection) Select(anchor, Caret.Offset);
         else SelectionManager.ClearSelection();
         AutoClearSelection = true;
         ScrollToCaret();
      }

      void Select(int from, int to)
      {
         if (from == to) SelectionManager.ClearSelection();
         else SelectionManager.SetSelection(Document.OffsetToPosition(from), Document.OffsetToPosition(to));
      }

      internal void Undo()
      {
         if (Document.ReadOnly) return;
         int offset = Document.UndoStack.Undo();
         if (offset < 0) return;
         Caret.Offset = offset;
         ScrollToCaret();
      }
   }

   /// <summary>The insertion point of a text area; it stays at its offset when text is inserted or removed behind it.</summary>
   public class Caret
   {
      readonly TextArea textArea;
      int offset;

      internal Caret(TextArea textArea) { this.textArea = textArea; }

      public event EventHandler PositionChanged;

      IDocument Document { get { return textArea.Document; } }

      public int Offset
      {
         get { return offset; }
         set
         {
            value = Math.Max(0, Math.Min(value, Document.TextLength));
            LineSegment line = Document.GetLineSegment(Document.GetLineNumberForOffset(value));
            value = Math.Min(value, line.Offset + line.Length); // not inside a "\r\n"
            if (value == offset) return;
            offset = value;
            if (PositionChanged != null) PositionChanged(this, EventArgs.Empty);
         }
      }

      public int Line
      {
         get { return Document.GetLineNumberForOffset(offset); }
         set { Position = new TextLocation(Column, value); }
      }

      public int Column
      {
         get { return offset - Document.GetLineSegment(Line).Offset; }
         set { Position = new TextLocation(value, Line); }
      }

      public TextLocation Position
      {
         get { return Document.OffsetToPosition(offset); }
         set { Offset = Document.PositionToOffset(value); }
      }

      /// <summary>Keeps the caret on its text when the document changes: it moves with text inserted before it.</summary>
      internal void Adjust(int changeOffset, int removed, int inserted)
      {
         int value = offset;
         if (value >= changeOffset + removed) value += inserted - removed;
         else if (value > changeOffset) value = changeOffset;
         offset = -1;
         Offset = value;
      }
   }
}
