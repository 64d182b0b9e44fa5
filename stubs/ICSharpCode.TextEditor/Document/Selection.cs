// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Collections.Generic;
using System.Text;

namespace ICSharpCode.TextEditor.Document
{
   public interface ISelection
   {
      TextLocation StartPosition { get; }
      TextLocation EndPosition { get; }
      int Offset { get; }
      int Length { get; }
      string SelectedText { get; }
   }

   /// <summary>A range between two positions; the earlier one becomes the start.</summary>
   public class DefaultSelection : ISelection
   {
      readonly IDocument document;

      public DefaultSelection(IDocument document, TextLocation startPosition, TextLocation endPosition)
      {
         this.document = document;
         if (endPosition.CompareTo(startPosition) < 0)
         {
            TextLocation t = startPosition; startPosition = endPosition; endPosition = t;
         }
         StartPosition = startPosition;
         EndPosition = endPosition;
      }

      public TextLocation StartPosition { get; private set; }
      public TextLocation EndPosition { get; private set; }
      public int Offset { get { return document.PositionToOffset(StartPosition); } }
      public int Length { get { return document.PositionToOffset(EndPosition) - Offset; } }
      public string SelectedText { get { return document.GetText(Offset, Length); } }
   }

   /// <summary>The selection of a text area: none, or one range.</summary>
   public class SelectionManager
   {
      readonly IDocument document;

      internal SelectionManager(IDocument document) { this.document = document; }

      public event EventHandler SelectionChanged;

      public List<ISelection> SelectionCollection { get; } = new List<ISelection>();

      public bool HasSomethingSelected
      {
         get { return SelectionCollection.Count > 0 && SelectionCollection[0].Length > 0; }
      }

      public bool SelectionIsReadonly
      {
         get
         {
            if (document.ReadOnly) return true;
            if (!document.TextEditorProperties.UseCustomLine) return false;
            foreach (ISelection s in SelectionCollection)
               for (int line = s.StartPosition.Y; line <= s.EndPosition.Y; line++)
                  if (document.CustomLineManager.IsReadOnly(line, false)) return true;
            return false;
         }
      }

      public string SelectedText
      {
         get
         {
            var sb = new StringBuilder();
            foreach (ISelection s in SelectionCollection) sb.Append(s.SelectedText);
            return sb.ToString();
         }
      }

      public void SetSelection(ISelection selection)
      {
         SelectionCollection.Clear();
         if (selection != null && selection.Length > 0) SelectionCollection.Add(selection);
         OnSelectionChanged();
      }

      public void SetSelection(TextLocation startPosition, TextLocation endPosition)
      {
         SetSelection(new DefaultSelection(document, startPosition, endPosition));
      }

      public void ClearSelection()
      {
         if (SelectionCollection.Count == 0) return;
         SelectionCollection.Clear();
         OnSelectionChanged();
      }

      /// <summary>Deletes the selected text from the document; the selection is then empty.</summary>
      public void RemoveSelectedText()
      {
         // This stub deletes the selected text even when SelectionIsReadonly is true. The
         // library's version clears the selection without deleting anything in that case.
         if (!HasSomethingSelected) { ClearSelection(); return; }
         ISelection s = SelectionCollection[0];
         int offset = s.Offset, length = s.Length;
         SelectionCollection.Clear();
         document.Remove(offset, length);
         OnSelectionChanged();
      }

      void OnSelectionChanged()
      {
         if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
      }
   }
}
