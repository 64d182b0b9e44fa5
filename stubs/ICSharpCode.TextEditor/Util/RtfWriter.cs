// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Util
{
   public static class RtfWriter
   {
      /// <summary>
      /// RTF of what a copy takes (the selection, or the caret's whole line), in the text area's font and in
      /// the colours of the document's highlighting strategy.
      /// </summary>
      public static string GenerateRtf(TextArea textArea)
      {
         int offset, length;
         bool wholeLine;
         if (!textArea.GetCopyRange(out offset, out length, out wholeLine)) return string.Empty;
         IDocument document = textArea.Document;
         var strategy = document.HighlightingStrategy as HighlightingStrategy;
         var colors = new List<Color> { Color.Black };
         var body = new StringBuilder();
         int end = offset + length;
         for (int line = document.GetLineNumberForOffset(offset); line < document.TotalNumberOfLines; line++)
         {
            LineSegment segment = document.GetLineSegment(line);
            var lineColors = new Color[segment.Length];
            if (strategy != null)
               foreach (ColorSpan span in strategy.GetSpans(textArea, line))
                  for (int i = span.Start; i < span.Start + span.Length; i++) lineColors[i] = span.Color;
            int to = Math.Min(end, segment.Offset + segment.Length);
            for (int i = Math.Max(offset, segment.Offset); i < to;)
            {
               Color color = lineColors[i - segment.Offset].IsEmpty ? Color.Black : lineColors[i - segment.Offset];
               int j = i;
               while (j < to && (lineColors[j - segment.Offset].IsEmpty ? Color.Black : lineColors[j - segment.Offset]) == color) j++;
               int index = colors.IndexOf(color);
               if (index < 0) { colors.Add(color); index = colors.Count - 1; }
               body.Append("\\cf").Append(index + 1).Append(' ');
               foreach (char c in document.GetText(i, j - i))
               {
                  if (c == '\\' || c == '{' || c == '}') body.Append('\\').Append(c);
                  else if (c == '\t') body.Append("\\tab ");
                  else if (c > 127) body.Append("\\u").Append((short)c).Append('?');
                  else body.Append(c);
               }
               i = j;
            }
            if (end <= segment.Offset + segment.Length || segment.DelimiterLength == 0) break;
            body.Append("\\par\r\n");
         }
         var rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fmodern ");
         rtf.Append(textArea.TextEditorProperties.Font.Name).Append(";}}{\\colortbl ;");
         foreach (Color c in colors) rtf.AppendFormat("\\red{0}\\green{1}\\blue{2};", c.R, c.G, c.B);
         rtf.Append("}\\f0\\fs").Append((int)Math.Round(textArea.TextEditorProperties.Font.SizeInPoints * 2)).Append(' ');
         return rtf.Append(body).Append("}").ToString();
      }
   }
}
