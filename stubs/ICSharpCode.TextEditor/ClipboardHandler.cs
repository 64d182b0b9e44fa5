// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;

namespace ICSharpCode.TextEditor
{
   public delegate void CopyTextEventHandler(object sender, CopyTextEventArgs e);

   public class CopyTextEventArgs : EventArgs
   {
   }

   /// <summary>
   /// The clipboard side of a text area. Cut, copy and paste are the editor's own (DbStudioEditorControl);
   /// only the CopyText event it subscribes to is kept here.
   /// </summary>
   public class TextAreaClipboardHandler
   {
      internal TextAreaClipboardHandler() { }

      /// <summary>Never raised here: the editor puts text on the clipboard itself.</summary>
      public event CopyTextEventHandler CopyText { add { } remove { } }
   }
}
