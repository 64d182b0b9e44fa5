// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System.Drawing;

namespace ICSharpCode.TextEditor.Document
{
   /// <summary>Settings shared by a TextEditorControl, its text area and its document.</summary>
   public interface ITextEditorProperties
   {
      /// <summary>The font of the text; the editor treats it as monospaced.</summary>
      Font Font { get; set; }
      /// <summary>Columns between tab stops; Tab inserts spaces up to the next stop when ConvertTabsToSpaces.</summary>
      int TabIndent { get; set; }
      bool ConvertTabsToSpaces { get; set; }
      /// <summary>What Enter inserts.</summary>
      string LineTerminator { get; set; }
      /// <summary>Cut and copy without a selection take the caret's whole line.</summary>
      bool CutCopyWholeLine { get; set; }
      /// <summary>Whether the document's CustomLineManager decides which lines are read-only.</summary>
      bool UseCustomLine { get; set; }
   }

   public class DefaultTextEditorProperties : ITextEditorProperties
   {
      public DefaultTextEditorProperties()
      {
         Font = new Font(FontFamily.GenericMonospace, 10f);
         TabIndent = 4;
         ConvertTabsToSpaces = true;
         LineTerminator = "\r\n";
         CutCopyWholeLine = true;
      }

      public Font Font { get; set; }
      public int TabIndent { get; set; }
      public bool ConvertTabsToSpaces { get; set; }
      public string LineTerminator { get; set; }
      public bool CutCopyWholeLine { get; set; }
      public bool UseCustomLine { get; set; }
   }
}
