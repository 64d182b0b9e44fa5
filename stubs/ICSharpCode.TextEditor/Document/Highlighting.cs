// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace ICSharpCode.TextEditor.Document
{
   public interface IHighlightingStrategy
   {
      /// <summary>"Default" for plain text, else the language's name.</summary>
      string Name { get; }
   }

   /// <summary>
   /// Gives the strategies whose definitions ship as Resources/NAME.xml (PostgreSql, SqlServer, CSharp);
   /// an empty or unknown name gives "Default", which colours nothing.
   /// </summary>
   public static class HighlightingStrategyFactory
   {
      public static IHighlightingStrategy CreateHighlightingStrategy()
      {
         return new HighlightingStrategy(null);
      }

      public static IHighlightingStrategy CreateHighlightingStrategy(string name)
      {
         if (string.IsNullOrEmpty(name)) return CreateHighlightingStrategy();
         using (Stream stream = typeof(HighlightingStrategyFactory).Assembly.GetManifestResourceStream("ICSharpCode.TextEditor." + name + ".xml"))
         {
            if (stream == null) return CreateHighlightingStrategy();
            var xml = new XmlDocument();
            xml.Load(stream);
            return new HighlightingStrategy(xml.DocumentElement);
         }
      }
   }

   /// <summary>A run of characters of one line drawn in one colour.</summary>
   internal struct ColorSpan
   {
      public int Start, Length;
      public Color Color;
   }

   /// <summary>
   /// Colours keywords, line and block comments and quoted strings as its definition says. The scan state at
   /// each line start (inside a block comment or a string, or not) is cached per document version.
   /// </summary>
   internal sealed class HighlightingStrategy : IHighlightingStrategy
   {
      const int Normal = 0, InBlockComment = 1, InString = 2; // InString + index of the quote char

      readonly HashSet<string> keywords;
      readonly string lineComment, blockStart, blockEnd, quotes = string.Empty;
      readonly char escape;
      readonly bool multilineStrings;
      readonly Color keywordColor, commentColor, stringColor;
      DefaultDocument statesDocument;
      int statesVersion;
      int[] lineStates;

      internal HighlightingStrategy(XmlElement definition)
      {
         keywords = new HashSet<string>(StringComparer.Ordinal);
         if (definition == null)
         {
            Name = "Default";
            return;
         }
         Func<string, string> attribute = n => definition.HasAttribute(n) ? definition.GetAttribute(n) : null;
         Name = attribute("name");
         if (attribute("ignoreCase") == "true") keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
         lineComment = attribute("lineComment");
         blockStart = attribute("blockCommentStart");
         blockEnd = attribute("blockCommentEnd");
         quotes = attribute("quotes") ?? string.Empty;
         escape = string.IsNullOrEmpty(attribute("escape")) ? '\0' : attribute("escape")[0];
         multilineStrings = attribute("multilineStrings") == "true";
         keywordColor = ColorTranslator.FromHtml(attribute("keywordColor") ?? "Blue");
         commentColor = ColorTranslator.FromHtml(attribute("commentColor") ?? "Green");
         stringColor = ColorTranslator.FromHtml(attribute("stringColor") ?? "Red");
         foreach (XmlElement list in definition.GetElementsByTagName("keywords"))
            foreach (string word in list.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
               keywords.Add(word);
      }

      public string Name { get; private set; }

      /// <summary>The coloured runs of one line; characters outside them have the default colour.</summary>
      internal List<ColorSpan> GetSpans(TextArea textArea, int line)
      {
         var spans = new List<ColorSpan>();
         if (Name == "Default") return spans;
         if (statesDocument != textArea.Doc || statesVersion != textArea.Doc.Version || lineStates == null)
         {
            lineStates = new int[textArea.Doc.TotalNumberOfLines];
            int s = Normal;
            for (int i = 0; i < lineStates.Length; i++)
            {
               lineStates[i] = s;
               Scan(textArea.LineText(i), ref s, null);
            }
            statesDocument = textArea.Doc;
            statesVersion = textArea.Doc.Version;
         }
         int state = lineStates[line];
         Scan(textArea.LineText(line), ref state, spans);
         return spans;
      }

      void Scan(string line, ref int state, List<ColorSpan> spans)
      {
         int i = 0, n = line.Length;
         while (i < n)
         {
            if (state == InBlockComment)
            {
               int end = line.IndexOf(blockEnd, i, StringComparison.Ordinal);
               int stop = end < 0 ? n : end + blockEnd.Length;
               Add(spans, i, stop - i, commentColor);
               i = stop;
               if (end >= 0) state = Normal;
               continue;
            }
            if (state >= InString)
            {
               char quote = quotes[state - InString];
               int j = i;
               bool closed = false;
               while (j < n)
               {
                  char c = line[j];
                  if (escape != '\0' && c == escape) { j += 2; continue; }
                  j++;
                  if (c == quote)
                  {
                     if (escape == '\0' && j < n && line[j] == quote) { j++; continue; } // '' inside SQL strings
                     closed = true;
                     break;
                  }
               }
               j = Math.Min(j, n);
               Add(spans, i, j - i, stringColor);
               i = j;
               if (closed) state = Normal;
               continue;
            }
            char ch = line[i];
            if (StartsWith(line, i, lineComment))
            {
               Add(spans, i, n - i, commentColor);
               break;
            }
            if (StartsWith(line, i, blockStart))
            {
               Add(spans, i, blockStart.Length, commentColor);
               i += blockStart.Length;
               state = InBlockComment;
               continue;
            }
            int q = quotes.IndexOf(ch);
            if (q >= 0)
            {
               Add(spans, i, 1, stringColor);
               i++;
               state = InString + q;
               continue;
            }
            if (TextUtilities.IsWordChar(ch))
            {
               int j = i;
               while (j < n && TextUtilities.IsWordChar(line[j])) j++;
               if (keywords.Contains(line.Substring(i, j - i))) Add(spans, i, j - i, keywordColor);
               i = j;
               continue;
            }
            i++;
         }
         if (state >= InString && !multilineStrings) state = Normal;
      }

      static bool StartsWith(string line, int i, string s)
      {
         return !string.IsNullOrEmpty(s) && line.Length - i >= s.Length && string.CompareOrdinal(line, i, s, 0, s.Length) == 0;
      }

      static void Add(List<ColorSpan> spans, int start, int length, Color color)
      {
         if (spans != null && length > 0) spans.Add(new ColorSpan { Start = start, Length = length, Color = color });
      }
   }

   public static class TextUtilities
   {
      internal static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

      /// <summary>The start of the word (letters, digits, '_') that ends at offset; offset itself when none does.</summary>
      public static int FindWordStart(IDocument document, int offset)
      {
         while (offset > 0 && IsWordChar(document.GetCharAt(offset - 1))) offset--;
         return offset;
      }

      /// <summary>
      /// The start of the word before offset, skipping the white space between them. When a symbol precedes
      /// the white space instead of a word, that one character counts as the word.
      /// </summary>
      public static int FindPrevWordStart(IDocument document, int offset)
      {
         while (offset > 0 && char.IsWhiteSpace(document.GetCharAt(offset - 1))) offset--;
         if (offset > 0 && !IsWordChar(document.GetCharAt(offset - 1))) return offset - 1;
         return FindWordStart(document, offset);
      }
   }
}
