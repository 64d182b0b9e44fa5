using System;
using ICSharpCode.TextEditor.Document;

using DbStudio.Core;

namespace DbStudio.TextEditor
{
   /// <summary>
   /// Editor settings for SQL: the font chosen in the Editor options (read when an editor is created), Tab
   /// putting four spaces, Enter putting the platform's line end, and cut or copy with nothing selected taking
   /// the whole line.
   /// </summary>
   internal class DbStudioTextEditorProperties : DefaultTextEditorProperties
   {
      public DbStudioTextEditorProperties()
      {
         Font = EditorOptions.Font;
         TabIndent = 4;
         ConvertTabsToSpaces = true;
         LineTerminator = Environment.NewLine;
         CutCopyWholeLine = true;
         UseCustomLine = false;
      }
   }
}
