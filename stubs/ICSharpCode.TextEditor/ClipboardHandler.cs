// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Util;

namespace ICSharpCode.TextEditor
{
   public delegate void CopyTextEventHandler(object sender, CopyTextEventArgs e);

   public class CopyTextEventArgs : EventArgs
   {
      public CopyTextEventArgs(string text) { Text = text; }
      public string Text { get; private set; }
   }

   /// <summary>
   /// Ctrl+C, Ctrl+X, Ctrl+V and Ctrl+A of a text area. Without a selection, cut and copy take the caret's
   /// whole line (when CutCopyWholeLine) and mark it so that pasting puts it above the caret's line.
   /// </summary>
   public class TextAreaClipboardHandler
   {
      const string LineSelectedType = "MSDEVLineSelect";
      readonly TextArea textArea;

      internal TextAreaClipboardHandler(TextArea textArea) { this.textArea = textArea; }

      /// <summary>Raised after text was put on the clipboard.</summary>
      public event CopyTextEventHandler CopyText;

      public void Copy()
      {
         int offset, length;
         bool wholeLine;
         if (textArea.GetCopyRange(out offset, out length, out wholeLine))
            CopyToClipboard(textArea.Document.GetText(offset, length), wholeLine);
      }

      public void Cut()
      {
         int offset, length;
         bool wholeLine;
         if (!textArea.GetCopyRange(out offset, out length, out wholeLine)) return;
         CopyToClipboard(textArea.Document.GetText(offset, length), wholeLine);
         if (textArea.Document.ReadOnly || textArea.SelectionManager.SelectionIsReadonly) return;
         textArea.BeginUpdate();
         textArea.Caret.Offset = offset;
         textArea.Document.Remove(offset, length);
         textArea.EndUpdate();
         textArea.ScrollToCaret();
      }

      public void Paste()
      {
         IDataObject data = Clipboard.GetDataObject();
         if (data == null || !data.GetDataPresent(DataFormats.UnicodeText)) return;
         string text = (string)data.GetData(DataFormats.UnicodeText);
         if (string.IsNullOrEmpty(text)) return;
         if (data.GetDataPresent(LineSelectedType) && !textArea.SelectionManager.HasSomethingSelected)
         {
            int column = textArea.Caret.Column;
            textArea.Caret.Column = 0;
            textArea.InsertString(text);
            textArea.Caret.Column = column;
         }
         else
         {
            textArea.InsertString(text);
         }
      }

      public void SelectAll()
      {
         textArea.Caret.Offset = textArea.Document.TextLength;
         textArea.SelectionManager.SetSelection(new TextLocation(0, 0), textArea.Document.OffsetToPosition(textArea.Document.TextLength));
      }

      void CopyToClipboard(string text, bool wholeLine)
      {
         var data = new DataObject();
         data.SetData(DataFormats.UnicodeText, true, text);
         if (wholeLine) data.SetData(LineSelectedType, false, new MemoryStream(new byte[] { 1 }));
         if (textArea.Document.HighlightingStrategy.Name != "Default") data.SetData(DataFormats.Rtf, RtfWriter.GenerateRtf(textArea));
         try
         {
            Clipboard.SetDataObject(data, true);
         }
         catch (ExternalException)
         {
            return;
         }
         if (CopyText != null) CopyText(this, new CopyTextEventArgs(text));
      }
   }
}
