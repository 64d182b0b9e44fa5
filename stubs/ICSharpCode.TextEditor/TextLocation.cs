// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;

namespace ICSharpCode.TextEditor
{
   /// <summary>A position in a document: zero-based column (X) and line (Y).</summary>
   public struct TextLocation : IEquatable<TextLocation>, IComparable<TextLocation>
   {
      public TextLocation(int column, int line)
      {
         X = column;
         Y = line;
      }

      public int X { get; }
      public int Y { get; }

      public bool Equals(TextLocation other) { return X == other.X && Y == other.Y; }
      public override bool Equals(object obj) { return obj is TextLocation && Equals((TextLocation)obj); }
      public override int GetHashCode() { return unchecked(Y * 65537 + X); }
      public int CompareTo(TextLocation other) { return Y != other.Y ? Y.CompareTo(other.Y) : X.CompareTo(other.X); }

      public static bool operator ==(TextLocation a, TextLocation b) { return a.Equals(b); }
      public static bool operator !=(TextLocation a, TextLocation b) { return !a.Equals(b); }
   }

   public enum TextAreaUpdateType
   {
      PositionToEnd
   }

   /// <summary>A request to repaint part of the text area; the stand-in repaints the whole view.</summary>
   public class TextAreaUpdate
   {
      public TextAreaUpdate(TextAreaUpdateType type, TextLocation position)
      {
      }
   }
}
