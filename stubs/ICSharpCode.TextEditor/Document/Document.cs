// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ICSharpCode.TextEditor.Document
{
   /// <summary>The text being edited, split into lines, with undo.</summary>
   public interface IDocument
   {
      ITextEditorProperties TextEditorProperties { get; set; }
      IHighlightingStrategy HighlightingStrategy { get; set; }
      UndoStack UndoStack { get; }
      CustomLineManager CustomLineManager { get; }
      bool ReadOnly { get; set; }
      string TextContent { get; set; }
      int TextLength { get; }
      int TotalNumberOfLines { get; }
      IList<LineSegment> LineSegmentCollection { get; }

      char GetCharAt(int offset);
      string GetText(int offset, int length);
      void Insert(int offset, string text);
      void Remove(int offset, int length);
      void Replace(int offset, int length, string text);
      int GetLineNumberForOffset(int offset);
      LineSegment GetLineSegment(int line);
      TextLocation OffsetToPosition(int offset);
      int PositionToOffset(TextLocation position);
      void RequestUpdate(TextAreaUpdate update);
   }

   /// <summary>One line of the document: its text is [Offset, Offset + Length), followed by its delimiter.</summary>
   public sealed class LineSegment
   {
      internal LineSegment(int offset, int length, int delimiterLength)
      {
         Offset = offset;
         Length = length;
         DelimiterLength = delimiterLength;
      }

      public int Offset { get; private set; }
      public int Length { get; private set; }
      public int DelimiterLength { get; private set; }
      public int TotalLength { get { return Length + DelimiterLength; } }
      public override string ToString() { return string.Format("[Line Offset={0} Length={1}+{2}]", Offset, Length, DelimiterLength); }
   }

   /// <summary>Lines that refuse edits. The stand-in has no custom lines, so every line has the default.</summary>
   public class CustomLineManager
   {
      public bool IsReadOnly(int lineNr, bool defaultReadOnly) { return defaultReadOnly; }
   }

   /// <summary>Records every change of a document; Undo reverts the last change or the last undo group.</summary>
   public class UndoStack
   {
      sealed class Change
      {
         public int Offset, Group;
         public string Removed, Inserted;
      }

      readonly List<Change> changes = new List<Change>();
      readonly DefaultDocument document;
      int depth, groupCount, currentGroup;
      bool undoing;

      internal UndoStack(DefaultDocument document) { this.document = document; }

      /// <summary>Changes made until the matching EndUndoGroup are undone together. Groups nest.</summary>
      public void StartUndoGroup()
      {
         if (depth++ == 0) currentGroup = ++groupCount;
      }

      public void EndUndoGroup()
      {
         if (depth > 0) depth--;
      }

      public void ClearAll() { changes.Clear(); }

      internal void Push(int offset, string removed, string inserted)
      {
         if (undoing) return;
         int group = depth > 0 ? currentGroup : 0;
         changes.Add(new Change { Offset = offset, Removed = removed, Inserted = inserted, Group = group });
      }

      /// <summary>Reverts the last step and returns the offset where it happened, or -1 when there is nothing to undo.</summary>
      public int Undo()
      {
         if (changes.Count == 0) return -1;
         int group = changes[changes.Count - 1].Group, caret = 0;
         undoing = true;
         try
         {
            do
            {
               Change c = changes[changes.Count - 1];
               changes.RemoveAt(changes.Count - 1);
               document.Replace(c.Offset, c.Inserted.Length, c.Removed);
               caret = c.Offset + c.Removed.Length;
            } while (group != 0 && changes.Count > 0 && changes[changes.Count - 1].Group == group);
         }
         finally
         {
            undoing = false;
         }
         return caret;
      }
   }

   /// <summary>The document used by TextEditorControl: the text in one string, lines rebuilt after each change.</summary>
   internal sealed class DefaultDocument : IDocument
   {
      string text = string.Empty;
      List<LineSegment> lines = new List<LineSegment>();
      IHighlightingStrategy highlightingStrategy = HighlightingStrategyFactory.CreateHighlightingStrategy();

      /// <summary>Raised after each change with offset, removed length and inserted length.</summary>
      internal event Action<int, int, int> Changed;
      /// <summary>Raised when the view must be repainted without a text change.</summary>
      internal event Action UpdateRequested;

      public DefaultDocument()
      {
         UndoStack = new UndoStack(this);
         CustomLineManager = new CustomLineManager();
         TextEditorProperties = new DefaultTextEditorProperties();
         SplitLines();
      }

      /// <summary>Counts changes, so cached colouring knows when it is stale.</summary>
      internal int Version { get; private set; }

      public ITextEditorProperties TextEditorProperties { get; set; }
      public UndoStack UndoStack { get; private set; }
      public CustomLineManager CustomLineManager { get; private set; }
      public bool ReadOnly { get; set; }
      public int TextLength { get { return text.Length; } }
      public int TotalNumberOfLines { get { return lines.Count; } }
      public IList<LineSegment> LineSegmentCollection { get { return new ReadOnlyCollection<LineSegment>(lines); } }

      public IHighlightingStrategy HighlightingStrategy
      {
         get { return highlightingStrategy; }
         set
         {
            highlightingStrategy = value ?? HighlightingStrategyFactory.CreateHighlightingStrategy();
            RequestUpdate(null);
         }
      }

      /// <summary>Setting the text replaces everything and clears the undo stack.</summary>
      public string TextContent
      {
         get { return text; }
         set
         {
            Replace(0, text.Length, value ?? string.Empty);
            UndoStack.ClearAll();
         }
      }

      public char GetCharAt(int offset) { return text[offset]; }
      public string GetText(int offset, int length) { return text.Substring(offset, length); }
      public void Insert(int offset, string s) { Replace(offset, 0, s); }
      public void Remove(int offset, int length) { Replace(offset, length, string.Empty); }

      public void Replace(int offset, int length, string s)
      {
         s = s ?? string.Empty;
         if (offset < 0 || length < 0 || offset + length > text.Length)
            throw new ArgumentOutOfRangeException("offset", string.Format("{0}+{1} is outside 0..{2}", offset, length, text.Length));
         if (length == 0 && s.Length == 0) return;
         string removed = text.Substring(offset, length);
         UndoStack.Push(offset, removed, s);
         text = text.Substring(0, offset) + s + text.Substring(offset + length);
         SplitLines();
         Version++;
         if (Changed != null) Changed(offset, length, s.Length);
      }

      void SplitLines()
      {
         var result = new List<LineSegment>();
         int start = 0;
         for (int i = 0; i < text.Length; i++)
         {
            char c = text[i];
            if (c == '\n' || c == '\r')
            {
               int delimiter = c == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
               result.Add(new LineSegment(start, i - start, delimiter));
               i += delimiter - 1;
               start = i + 1;
            }
         }
         result.Add(new LineSegment(start, text.Length - start, 0));
         lines = result;
      }

      public int GetLineNumberForOffset(int offset)
      {
         int low = 0, high = lines.Count - 1;
         while (low < high)
         {
            int mid = (low + high + 1) / 2;
            if (lines[mid].Offset <= offset) low = mid; else high = mid - 1;
         }
         return low;
      }

      public LineSegment GetLineSegment(int line) { return lines[line]; }

      public TextLocation OffsetToPosition(int offset)
      {
         int line = GetLineNumberForOffset(offset);
         return new TextLocation(offset - lines[line].Offset, line);
      }

      public int PositionToOffset(TextLocation position)
      {
         if (position.Y < 0) return 0;
         if (position.Y >= lines.Count) return text.Length;
         LineSegment segment = lines[position.Y];
         return segment.Offset + Math.Max(0, Math.Min(position.X, segment.Length));
      }

      /// <summary>
      /// This stub ignores the update argument and raises UpdateRequested at once. The library's
      /// RequestUpdate only queues the update, and the view is repainted when CommitUpdate is
      /// called.
      /// </summary>
      public void RequestUpdate(TextAreaUpdate update)
      {
         if (UpdateRequested != null) UpdateRequested();
      }
   }
}
