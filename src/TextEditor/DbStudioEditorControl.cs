/*
 * Extends the text editor control with SQL-editor behaviour. It picks a highlighting strategy from
 * the language setting, and routes keystrokes and mouse-wheel input either to an open
 * code-completion window or to the completion binding of the current server's provider. It also
 * drives a find dialog that is created on first use, and implements cut, copy, paste, delete and
 * selection helpers directly on the active text area. Completion bindings are cached per Server
 * and rebuilt after Server is set again. Clipboard writes go through one helper that can add a
 * whole-line marker and RTF, and that retries once later if the clipboard is busy.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using ICSharpCode.TextEditor.Util;

using DbStudio.Core;
using DbStudio.Data;
using DbStudio.Data.CodeCompletion;
using DbStudio.Gui;
using Npgsql;
using System.Data;

namespace DbStudio.TextEditor
{
   internal class DbStudioEditorControl : TextEditorControl
   {
      internal event EventHandler SelectionChanged;
      /// <summary>
      /// Re-entrancy guard for HandleKeyPress: while it is true, a nested key press is passed
      /// through unhandled.
      /// </summary>
      private bool _inHandleKeyPress;
      private bool _isBusy;
      private bool _enableSyntaxHighlighting = true;
      private EditorLanguage _editorLanguage;
      private bool _enableAutoComplete = true;
      /// <summary>
      /// The currently open completion window, or null; HandleKeyPress and TextAreaMouseWheel route
      /// input to it while it exists.
      /// </summary>
      private CodeCompletionWindow _codeCompletionWindow;
      private ICodeCompletionBinding[] _codeCompletionBindings;
      /// <summary>
      /// Created on first use by InitializeFindDialog and then reused, so search text and position
      /// persist between uses.
      /// </summary>
      private FindForm _findForm;
      private IServer _server;

      public DbStudioEditorControl()
      {
         InitializeTextEditor();
      }

      private void InitializeTextEditor()
      {
         try
         {
            // Properties are assigned before the event hooks and the highlighting setup that
            // follow.
            this.TextEditorProperties = new DbStudioTextEditorProperties();

            // Caret moves and selection changes both raise SelectionChanged; with no subscriber
            // the call throws and the catch swallows it.
            ActiveTextAreaControl.Caret.PositionChanged += new EventHandler((sender, e) =>
            {
               try
               {
                  SelectionChanged(sender, e);
               }
               catch { }
            });

            ActiveTextAreaControl.SelectionManager.SelectionChanged += new EventHandler((sender, e) =>
            {
               try
               {
                  SelectionChanged(sender, e);
               }
               catch { }
            });

            // Goes through the property setter so a highlighting strategy is applied for the
            // current EditorLanguage, which here still has its default enum value.
            this.EnableSyntaxHighlighting = true;
         }
         catch { }
      }

      /// <summary>
      /// Runs for each text area control the base editor creates, so every view gets the same key,
      /// clipboard and wheel hooks.
      /// </summary>
      protected override void InitializeTextAreaControl(TextAreaControl newControl)
      {
         base.InitializeTextAreaControl(newControl);

         // The text area consults HandleKeyPress for typed characters; returning true there stops
         // the character from being inserted.
         newControl.TextArea.KeyEventHandler += this.HandleKeyPress;
         newControl.TextArea.KeyDown += new System.Windows.Forms.KeyEventHandler(HandleKeyDown);

         newControl.TextArea.ClipboardHandler.CopyText += new CopyTextEventHandler(ClipboardHandlerCopyText);

         newControl.MouseWheel += new MouseEventHandler(TextAreaMouseWheel);
         // The control's own wheel scrolling is turned off so TextAreaMouseWheel decides between
         // the completion list and the text.
         newControl.DoHandleMousewheel = false;
      }

      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);
         if (disposing)
         {
            // Disposes any open completion window along with the editor; this is harmless when
            // none is open.
            CloseCodeCompletionWindow(this, EventArgs.Empty);
         }
      }

      void TextAreaMouseWheel(object sender, MouseEventArgs e)
      {
         TextAreaControl textAreaControl = (TextAreaControl)sender;
         // While a completion list is visible, the wheel scrolls the list instead of the document.
         if (_codeCompletionWindow != null && !_codeCompletionWindow.IsDisposed && _codeCompletionWindow.Visible)
         {
            _codeCompletionWindow.HandleMouseWheel(e);
            return;
         }
         textAreaControl.HandleMouseWheel(e);
      }

      /// <summary>
      /// Per-thread counter bumped on every SafeSetClipboard call, so a delayed retry can tell
      /// whether a newer copy has happened since.
      /// </summary>
      [ThreadStatic]
      static int SafeSetClipboardDataVersion;

      void ClipboardHandlerCopyText(object sender, CopyTextEventArgs e)
      {
      }

      void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         // Ctrl+Space asks the bindings for completion and Ctrl+F opens find; F3 without Shift or
         // Alt finds the next match.
         if (e.Control)
         {
            switch (e.KeyCode)
            {
               case Keys.Space:
                  // The offset-zero check keeps Text[Offset - 1] in range; the character just
                  // before the caret is passed as if it had been typed.
                  if (CodeCompletionOptions.EnableCodeCompletion && this.ActiveTextAreaControl.Caret.Offset != 0)
                  {
                     foreach (ICodeCompletionBinding codeCompletionBinding in this.CodeCompletionBindings)
                     {
                        codeCompletionBinding.HandleKeyPress(this, this.Text[this.ActiveTextAreaControl.Caret.Offset - 1]);
                     }
                     // Marking the key handled stops Ctrl+Space from inserting a space.
                     e.Handled = true;
                     e.SuppressKeyPress = true;
                  }
                  return;

               case Keys.F:
                  ShowFindDialog();
                  return;
            }
         }
         else if (!e.Shift && !e.Alt && e.KeyCode == Keys.F3)
         {
            FindNext();
         }
      }

      /// <summary>
      /// Gives the completion window the first chance at each typed character, then the bindings;
      /// returns true only when the window consumed the key.
      /// </summary>
      bool HandleKeyPress(char ch)
      {
         if (_inHandleKeyPress)
         {
            return false;
         }

         _inHandleKeyPress = true;
         try
         {
            if (_codeCompletionWindow != null && !_codeCompletionWindow.IsDisposed)
            {
               if (_codeCompletionWindow.ProcessKeyEvent(ch))
               {
                  return true;
               }
               // If the window ignored the key but is still open, the bindings are not consulted,
               // so a second window is not started over the first.
               if (_codeCompletionWindow != null && !_codeCompletionWindow.IsDisposed)
               {
                  return false;
               }
            }
            if (CodeCompletionOptions.EnableCodeCompletion)
            {
               // A binding that handles the key still returns false, so the typed character is
               // inserted as usual. Any exception is swallowed and the key is treated as
               // unhandled.
               foreach (ICodeCompletionBinding codeCompletionBinding in this.CodeCompletionBindings)
               {
                  if (codeCompletionBinding.HandleKeyPress(this, ch))
                  {
                     return false;
                  }
               }
            }
         }
         catch { }
         finally
         {
            _inHandleKeyPress = false;
         }
         return false;
      }

      public ICodeCompletionBinding[] CodeCompletionBindings
      {
         get
         {
            // The bindings are built once and cached until Server is set again. If Server or its
            // provider fails here, an empty array is cached.
            if (_codeCompletionBindings == null)
            {
               try
               {
                  var bindings = new List<ICodeCompletionBinding>();

                  // Only one binding, the server provider's, is used; a null Server or provider
                  // throws here and the cache becomes empty.
                  bindings.Add(Server.DbProvider.CodeCompletionBinding);

                  _codeCompletionBindings = bindings.ToArray();
               }
               catch
               {
                  _codeCompletionBindings = new ICodeCompletionBinding[] { };
               }
            }
            return _codeCompletionBindings;
         }
      }

      public IServer Server
      {
         get { return _server; }
         // Clearing the cache makes the next CodeCompletionBindings read rebuild from the new
         // server's provider.
         set { _server = value; _codeCompletionBindings = null; }
      }

      public bool IsBusy
      {
         get { return _isBusy; }
      }

      public bool EnableSyntaxHighlighting
      {
         get
         {
            return _enableSyntaxHighlighting;
         }
         set
         {
            _enableSyntaxHighlighting = value;
            // Setting the flag takes effect immediately by replacing the document's highlighting
            // strategy.
            SetHighlightingStrategy();
         }
      }

      public EditorLanguage EditorLanguage
      {
         get { return _editorLanguage; }
         set
         {
            _editorLanguage = value;
            SetHighlightingStrategy();
         }
      }

      public bool EnableAutoComplete
      {
         get
         {
            return _enableAutoComplete;
         }
         set
         {
            _enableAutoComplete = value;
            // Turning auto-complete off closes any open list; turning it back on does nothing
            // until the next trigger.
            if (!value)
            {
               CloseCodeCompletionWindow(this, EventArgs.Empty);
            }
         }
      }

      public int CurrentLine
      {
         get
         {
            TextArea textArea = ActiveTextAreaControl.TextArea;
            // Derived from the caret offset as the document numbers lines, not from a stored
            // value.
            return textArea.Document.GetLineNumberForOffset(textArea.Caret.Offset);
         }
      }

      public int CurrentChar
      {
         get
         {
            return ActiveTextAreaControl.TextArea.Caret.Column;
         }
      }

      void InitializeFindDialog()
      {
         if (_findForm == null)
         {
            _findForm = new FindForm(this);
         }
      }

      /// <summary>
      /// Pre-fills the find text from the current selection, if any, and starts the search at the
      /// caret offset.
      /// </summary>
      internal void ShowFindDialog()
      {
         if (_findForm == null)
         {
            InitializeFindDialog();
         }

         if (SelectedText != null && SelectedText.Length > 0)
         {
            _findForm.SetText(SelectedText);
         }
         _findForm.CurrentIndex = ActiveTextAreaControl.Caret.Offset;
         // FindForm() here is the Control method returning the form that contains this editor,
         // which becomes the dialog's owner.
         _findForm.Show(this.FindForm());
      }

      /// <summary>
      /// F3 works even before the dialog was ever shown, because the form is created on demand and
      /// searches with whatever state it holds.
      /// </summary>
      internal void FindNext()
      {
         if (_findForm == null)
         {
            InitializeFindDialog();
         }

         _findForm.FindNext();
      }

      void SetHighlightingStrategy()
      {
         if (_enableSyntaxHighlighting)
         {
            string highlightingType = string.Empty;

            // Only the three listed languages get a named strategy; any other value passes an
            // empty name to the factory.
            switch (_editorLanguage)
            {
               case EditorLanguage.PostgreSql:
                  highlightingType = "PostgreSql";
                  break;

               case EditorLanguage.SqlServer:
                  highlightingType = "SqlServer";
                  break;

               case EditorLanguage.CSharp:
                  highlightingType = "CSharp";
                  break;
            }

            this.Document.HighlightingStrategy = HighlightingStrategyFactory.CreateHighlightingStrategy(highlightingType);
         }
         else
         {
            // With highlighting disabled, the factory's parameterless default strategy is used.
            this.Document.HighlightingStrategy = HighlightingStrategyFactory.CreateHighlightingStrategy();
         }
      }

      public void ShowCompletionWindow(ICompletionDataProvider completionDataProvider, char ch)
      {
         // The window is shown from the main form for this editor; the result may be null, hence
         // the check before hooking Closed.
         _codeCompletionWindow = CodeCompletionWindow.ShowCompletionWindow(
                                MainForm.Instance, this,
                                    this.FileName, completionDataProvider, ch);

         if (_codeCompletionWindow != null)
         {
            // When the window closes on its own, CloseCodeCompletionWindow disposes it and clears
            // the field.
            _codeCompletionWindow.Closed += new EventHandler(CloseCodeCompletionWindow);
         }
      }

      public void CloseCodeCompletionWindow(object sender, EventArgs e)
      {
         // Unhooks, disposes and nulls the window, so HandleKeyPress and the wheel handler stop
         // routing input to it. It is a no-op when no window is open.
         if (_codeCompletionWindow != null)
         {
            _codeCompletionWindow.Closed -= new EventHandler(CloseCodeCompletionWindow);
            _codeCompletionWindow.Dispose();
            _codeCompletionWindow = null;
         }
      }

      #region character case operations
      public void MakeSelectionLowercase()
      {
         try
         {
            // Start and length are captured first because assigning SelectedText rewrites the text
            // and moves the caret; the same range is then re-selected.
            int selectionStart = SelectionStart;
            int selectionLength = SelectionLength;
            SelectedText = SelectedText.ToLower();
            Select(selectionStart, selectionLength);
         }
         catch { }
      }

      public void MakeSelectionUppercase()
      {
         try
         {
            int selectionStart = SelectionStart;
            int selectionLength = SelectionLength;
            SelectedText = SelectedText.ToUpper();
            Select(selectionStart, selectionLength);
         }
         catch { }
      }
      #endregion

      public void SelectLine(int lineIndex, bool ignoreLeadingEmptyLines)
      {
         try
         {
            // Shifts the requested index past zero-length lines at the top of the document, e.g.
            // two empty lines followed by text turn index 0 into 2.
            if (ignoreLeadingEmptyLines)
            {
               int ignoreLineIndex = 0;
               foreach (LineSegment lineSegment in Document.LineSegmentCollection)
               {
                  if (lineSegment.Length > 0)
                  {
                     break;
                  }
                  ignoreLineIndex++;
               }
               lineIndex += ignoreLineIndex;
            }

            // Out-of-range indexes are clamped to the first or last line. Length excludes the line
            // delimiter, so only the visible text is selected.
            if (lineIndex < 0) lineIndex = 0;
            if (lineIndex >= Document.LineSegmentCollection.Count) lineIndex = Document.LineSegmentCollection.Count - 1;

            int startOffset = Document.LineSegmentCollection[lineIndex].Offset;
            int length = Document.LineSegmentCollection[lineIndex].Length;

            Select(startOffset, length);
            ActiveTextAreaControl.ScrollTo(lineIndex);
         }
         catch { }
      }

      #region Clipboard handling
      /// <summary>
      /// With a selection, copies it and then deletes it unless the control is read-only. With no
      /// selection and CutCopyWholeLine on, it cuts the caret's whole line including its delimiter.
      /// </summary>
      internal void Cut()
      {
         TextArea textArea = this.ActiveTextAreaControl.TextArea;

         // With custom lines in use, a read-only selection or a read-only caret line blocks the
         // cut before anything is copied.
         if (textArea.TextEditorProperties.UseCustomLine)
         {
            if (textArea.SelectionManager.HasSomethingSelected)
            {
               if (textArea.SelectionManager.SelectionIsReadonly)
               {
                  return;
               }
            }
            else
            {
               if (textArea.Document.CustomLineManager.IsReadOnly(textArea.Caret.Line, false))
               {
                  return;
               }
            }
         }

         // CopyTextToClipboard returns false for empty text, which is how "nothing selected" falls
         // through to the whole-line branch. On a read-only control the text is still copied but
         // not removed.
         if (CopyTextToClipboard(textArea.SelectionManager.SelectedText))
         {
            if (this.IsReadOnly)
            {
               return;
            }

            textArea.BeginUpdate();
            // The caret is moved to the selection start before removing, so it lands where the cut
            // text was.
            textArea.Caret.Position = textArea.SelectionManager.SelectionCollection[0].StartPosition;
            textArea.SelectionManager.RemoveSelectedText();
            textArea.EndUpdate();
         }
         else if (textArea.Document.TextEditorProperties.CutCopyWholeLine)
         {
            int line = textArea.Document.GetLineNumberForOffset(textArea.Caret.Offset);
            LineSegment lineSegment = textArea.Document.GetLineSegment(line);
            string clipboardText = textArea.Document.GetText(lineSegment.Offset, lineSegment.TotalLength);
            // TotalLength includes the delimiter, so the removed range takes the following line up
            // to replace this one.
            textArea.SelectionManager.SetSelection(textArea.Document.OffsetToPosition(lineSegment.Offset), textArea.Document.OffsetToPosition(lineSegment.Offset + lineSegment.TotalLength));
            // Passing true adds the line marker, so Paste later inserts this text as a whole line
            // above the caret line.
            if (CopyTextToClipboard(clipboardText, true))
            {
               if (this.IsReadOnly)
               {
                  return;
               }

               textArea.BeginUpdate();
               textArea.Caret.Position = textArea.Document.OffsetToPosition(lineSegment.Offset);
               textArea.SelectionManager.RemoveSelectedText();
               // Removing a line shifts every later line, so repainting is requested from this
               // line to the end.
               textArea.Document.RequestUpdate(new TextAreaUpdate(TextAreaUpdateType.PositionToEnd, new TextLocation(0, line)));
               textArea.EndUpdate();
            }
         }
      }

      internal void Copy()
      {
         TextArea textArea = this.ActiveTextAreaControl.TextArea;
         // Falls back to copying the caret's whole line, marked as a line, only when nothing is
         // selected and CutCopyWholeLine is on.
         if (!CopyTextToClipboard(textArea.SelectionManager.SelectedText) && textArea.Document.TextEditorProperties.CutCopyWholeLine)
         {
            int line = textArea.Document.GetLineNumberForOffset(textArea.Caret.Offset);
            LineSegment lineSegment = textArea.Document.GetLineSegment(line);
            string clipboardText = textArea.Document.GetText(lineSegment.Offset, lineSegment.TotalLength);
            CopyTextToClipboard(clipboardText, true);
         }
      }

      internal void Paste()
      {
         if (this.IsReadOnly)
         {
            return;
         }

         TextArea textArea = this.ActiveTextAreaControl.TextArea;

         // Same custom-line read-only checks as Cut, applied before reading the clipboard.
         if (textArea.TextEditorProperties.UseCustomLine)
         {
            if (textArea.SelectionManager.HasSomethingSelected)
            {
               if (textArea.SelectionManager.SelectionIsReadonly)
               {
                  return;
               }
            }
            else
            {
               if (textArea.Document.CustomLineManager.IsReadOnly(textArea.Caret.Line, false))
               {
                  return;
               }
            }
         }

         // Clipboard access can fail with ExternalException while another process holds it.
         // Attempts 0 to 5 are retried silently and the seventh failure is rethrown, so there are
         // at most seven tries.
         for (int retrys = 0; ; retrys++)
         {
            try
            {
               IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();

               bool hasLineSelect = data.GetDataPresent(LineSelectedType);

               if (data.GetDataPresent(DataFormats.UnicodeText))
               {
                  string text = (string)data.GetData(DataFormats.UnicodeText);
                  // An empty clipboard string still leaves the loop without changing the document.
                  if (text.Length > 0)
                  {
                     // Deleting the selection and inserting happen in one undo group, so a single
                     // undo reverts the whole paste.
                     textArea.Document.UndoStack.StartUndoGroup();
                     try
                     {
                        if (textArea.SelectionManager.HasSomethingSelected)
                        {
                           Delete();
                        }
                        // Text copied as a line is inserted at column 0, which puts it above the
                        // current line; the caret column is then restored.
                        if (hasLineSelect)
                        {
                           int col = textArea.Caret.Column;
                           textArea.Caret.Column = 0;
                           textArea.InsertString(text);
                           textArea.Caret.Column = col;
                        }
                        else
                        {
                           textArea.InsertString(text);
                        }
                     }
                     finally
                     {
                        textArea.Document.UndoStack.EndUndoGroup();
                     }
                  }
               }
               break;
            }
            catch (ExternalException)
            {  /* ignore, retry */
               if (retrys > 5)
               {
                  throw;
               }
            }
         }
      }

      internal void SelectAll()
      {
         TextArea textArea = this.ActiveTextAreaControl.TextArea;
         // Auto-clear is turned off first so the new selection is not dropped on the next caret
         // change.
         textArea.AutoClearSelection = false;
         TextLocation startPosition = new TextLocation(0, 0);
         // The end is the position of the document's last offset, so the selection covers all
         // text.
         TextLocation endPosition = textArea.Document.OffsetToPosition(textArea.Document.TextLength);
         // don't update if the older selection is the same as the new one
         if (textArea.SelectionManager.HasSomethingSelected &&
             textArea.SelectionManager.SelectionCollection[0].StartPosition == startPosition &&
             textArea.SelectionManager.SelectionCollection[0].EndPosition == endPosition)
         {
            return;
         }
         textArea.SelectionManager.SetSelection(new DefaultSelection(textArea.Document, startPosition, endPosition));
      }

      /// <summary>
      /// Selects the offset range [start, start + length) by converting both ends to line and
      /// column positions; a zero length yields an empty selection at start.
      /// </summary>
      internal void Select(int start, int length)
      {
         TextArea textArea = this.ActiveTextAreaControl.TextArea;
         textArea.AutoClearSelection = false;
         TextLocation startPosition = textArea.Document.OffsetToPosition(start);
         TextLocation endPosition = textArea.Document.OffsetToPosition(start + length);
         // don't update if the older selection is the same as the new one
         if (textArea.SelectionManager.HasSomethingSelected &&
             textArea.SelectionManager.SelectionCollection[0].StartPosition == startPosition &&
             textArea.SelectionManager.SelectionCollection[0].EndPosition == endPosition)
         {
            return;
         }
         textArea.SelectionManager.SetSelection(new DefaultSelection(textArea.Document, startPosition, endPosition));
      }

      internal string SelectedText
      {
         get
         {
            return this.ActiveTextAreaControl.SelectionManager.SelectedText;
         }
         set
         {
            // Inserts through the text area at the caret; case conversion relies on this to put
            // the converted text in place of the selection.
            this.ActiveTextAreaControl.TextArea.InsertString(value);
         }
      }

      internal int SelectionStart
      {
         get
         {
            // Falls back to the caret offset when nothing is selected, and SelectionLength returns
            // 0 in that case, so callers always get a usable range.
            if (this.ActiveTextAreaControl.SelectionManager.SelectionCollection.Count != 0)
            {
               return this.ActiveTextAreaControl.SelectionManager.SelectionCollection[0].Offset;
            }
            return this.ActiveTextAreaControl.Caret.Offset;
         }
      }

      internal int SelectionLength
      {
         get
         {
            if (this.ActiveTextAreaControl.SelectionManager.SelectionCollection.Count != 0)
            {
               return this.ActiveTextAreaControl.SelectionManager.SelectedText.Length;
            }
            return 0;
         }
      }

      /// <summary>
      /// Custom clipboard format name that marks text copied as a whole line; it is written by
      /// CopyTextToClipboard and read by Paste.
      /// </summary>
      string LineSelectedType
      {
         get
         {
            return "MSDEVLineSelect";
         }
      }

      /// <summary>
      /// Returns false without touching the clipboard when the string is empty, so callers can fall
      /// back to line copying. Otherwise it returns true even if the clipboard write is only
      /// scheduled for a retry.
      /// </summary>
      bool CopyTextToClipboard(string stringToCopy, bool asLine)
      {
         TextArea textArea = this.ActiveTextAreaControl.TextArea;
         if (stringToCopy.Length > 0)
         {
            System.Windows.Forms.DataObject dataObject = new DataObject();
            // Unicode text is stored with autoConvert true, so other text formats can be derived
            // from it by the clipboard.
            dataObject.SetData(DataFormats.UnicodeText, true, stringToCopy);

            if (asLine)
            {
               // The marker is a one-byte stream; Paste only checks that the format is present,
               // not its contents.
               System.IO.MemoryStream lineSelected = new System.IO.MemoryStream(1);
               lineSelected.WriteByte(1);
               dataObject.SetData(LineSelectedType, false, lineSelected);
            }

            // RTF is added only when a highlighting strategy other than the one named "Default" is
            // active, so colours are kept when pasting into rich-text targets.
            if (textArea.Document.HighlightingStrategy.Name != "Default")
            {
               dataObject.SetData(DataFormats.Rtf, RtfWriter.GenerateRtf(textArea));
            }

            SafeSetClipboard(dataObject);
            return true;
         }
         return false;
      }

      /// <summary>
      /// Tries once immediately. If the clipboard is busy, it schedules a single retry 100 ms later
      /// that tries up to 10 more times, 50 ms apart.
      /// </summary>
      static void SafeSetClipboard(object dataObject)
      {
         // Example: copy A gets version 1 and fails; copy B gets version 2 and succeeds; A's timer
         // then sees 2, not 1, and skips the retry, so the older text never overwrites the newer.
         int version = ++SafeSetClipboardDataVersion;
         try
         {
            // The second argument keeps the data on the clipboard after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(dataObject, true);
         }
         catch (ExternalException)
         {
            // A Windows Forms timer raises Tick on the UI thread, so the retry runs on the thread
            // whose version counter was captured.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate // do not use lambda - may be compiled to static method
            {
               // The timer stops and disposes itself on its first tick, so each failure produces
               // exactly one retry; a failed retry is ignored.
               timer.Stop();
               timer.Dispose();
               if (SafeSetClipboardDataVersion == version)
               {
                  try
                  {
                     System.Windows.Forms.Clipboard.SetDataObject(dataObject, true, 10, 50);
                  }
                  catch (ExternalException)
                  { }
               }
            };
            timer.Start();
         }
      }

      bool CopyTextToClipboard(string stringToCopy)
      {
         return CopyTextToClipboard(stringToCopy, false);
      }
      #endregion

      #region MISC Actions

      /// <summary>
      /// Deletes the selection if there is one; otherwise it deletes the character after the caret,
      /// or joins the next line when the caret is at a line end. It does nothing on a read-only
      /// control or document.
      /// </summary>
      public void Delete()
      {
         if (this.IsReadOnly)
         {
            return;
         }

         TextArea textArea = this.ActiveTextAreaControl.TextArea;

         if (textArea.Document.ReadOnly)
         {
            return;
         }

         if (textArea.SelectionManager.HasSomethingSelected)
         {
            textArea.BeginUpdate();
            textArea.Caret.Position = textArea.SelectionManager.SelectionCollection[0].StartPosition;
            textArea.SelectionManager.RemoveSelectedText();
            textArea.ScrollToCaret();
            textArea.EndUpdate();
         }
         else
         {
            // With the caret at the very end of the document, there is nothing to delete.
            if (textArea.Caret.Offset < textArea.Document.TextLength)
            {
               textArea.BeginUpdate();
               int line = textArea.Document.GetLineNumberForOffset(textArea.Caret.Offset);
               LineSegment lineSegment = textArea.Document.GetLineSegment(line);
               // At a line end, everything up to the next line's start is removed, which is the
               // delimiter. For example, in "ab\r\ncd" with the caret at offset 2, the next line
               // starts at 4, so 2 characters go and the lines join.
               if (lineSegment.Offset + lineSegment.Length == textArea.Caret.Offset)
               {
                  if (line + 1 < textArea.Document.TotalNumberOfLines)
                  {
                     LineSegment nextLine = textArea.Document.GetLineSegment(line + 1);
                     textArea.Document.Remove(textArea.Caret.Offset, nextLine.Offset - textArea.Caret.Offset);
                     // Joining lines shifts the following lines up, so repainting is requested
                     // from this line to the end.
                     textArea.Document.RequestUpdate(new TextAreaUpdate(TextAreaUpdateType.PositionToEnd, new TextLocation(0, line)));
                  }
               }
               else
               {
                  textArea.Document.Remove(textArea.Caret.Offset, 1);
               }
               textArea.UpdateMatchingBracket();
               textArea.EndUpdate();
            }
         }
      }
      #endregion

      #region Word Detecting and DeleteWord Methods

      public string GetWordAtCaret()
      {
         // Returns only the part of the word before the caret, from its start up to the caret
         // offset; text after the caret is not included.
         int wordStart = TextUtilities.FindWordStart(Document, ActiveTextAreaControl.TextArea.Caret.Offset);
         return Document.GetText(wordStart, ActiveTextAreaControl.TextArea.Caret.Offset - wordStart);
      }

      /// <summary>
      /// Gets the word immediately before the Caret's current location.
      /// </summary>
      public string GetWordBeforeCaret()
      {
         int wordStart = TextUtilities.FindPrevWordStart(Document, ActiveTextAreaControl.TextArea.Caret.Offset);
         string previousWord = Document.GetText(wordStart, ActiveTextAreaControl.TextArea.Caret.Offset - wordStart);
         // A word containing an apostrophe yields an empty string, so text inside or next to a
         // string literal gives no word.
         if (previousWord.Contains("'"))
         {
            previousWord = string.Empty;
         }
         return previousWord;
      }

      /// <summary>
      /// Deletes the previous word based on Caret's current position.
      /// </summary>
      public int DeleteWordBeforeCaret()
      {
         // Removes the text from the previous word start up to the caret and returns that start
         // offset, where the caret-side text now begins.
         int wordStart = TextUtilities.FindPrevWordStart(Document, ActiveTextAreaControl.TextArea.Caret.Offset);
         Document.Remove(wordStart, ActiveTextAreaControl.TextArea.Caret.Offset - wordStart);
         return wordStart;
      }

      #endregion

      private void InitializeComponent()
      {
         this.SuspendLayout();
         // 
         // textAreaPanel
         // 
         this.textAreaPanel.Size = new System.Drawing.Size(360, 180);

         this.Name = "DbStudioEditorControl";
         this.Size = new System.Drawing.Size(360, 180);
         this.ResumeLayout(false);
      }
   }
}
