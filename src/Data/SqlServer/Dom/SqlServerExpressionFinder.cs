/*
 * Removes SQL comments from text up to a caret position while keeping quoted strings intact, and
 * reports whether that position lies inside a comment or an unclosed string. The expression
 * methods do no parsing: FindExpression returns an empty result, FindFullExpression wraps the
 * whole text, and RemoveLastPart returns its input unchanged. FilterComments scans from the first
 * character through the offset it is given, inclusive, and stores that bound in initialOffset for
 * the reader methods. The readers share it, so an instance must not run two filters at once. Each
 * removed comment character lowers the ref offset by one, so on return the offset points at the
 * same character in the filtered text. A null result means the offset was past the text or the
 * scan ended before a comment or string was closed, and SqlServerCompletionBinding uses this to
 * suppress completion.
 */
using System.Text;
using DbStudio.Data.Common.Connection;
using DbStudio.Data.Common.Dom;

namespace DbStudio.Data.SqlServer.Dom
{
    internal class SqlServerExpressionFinder : IExpressionFinder
    {
        /// <summary>
        /// The last index FilterComments may read, set at the start of each call. Every reader loop
        /// stops here rather than at the end of the text.
        /// </summary>
        private int initialOffset;
       
        public ExpressionResult FindExpression(string text, int offset)
        {
            return new ExpressionResult(string.Empty);
        }

        public ExpressionResult FindFullExpression(string text, int offset)
        {
            return new ExpressionResult(text);
        }

        public string RemoveLastPart(string expression)
        {
            return expression;
        }

        #region Private members

        public string FilterComments(string text, ref int offset)
        {
            // An offset past the end of the text returns null. A negative offset skips the loop
            // and returns an empty string.
            if (text.Length <= offset)
            {
                return null;
            }
            
            initialOffset = offset;
            var retText = new StringBuilder();
            int curOffset = 0;
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset];
                switch (ch)
                {
                    case '"':
                        retText.Append(ch);
                        ++curOffset;
                        if (!ReadDoubleQuoteString(retText, text, ref curOffset))
                        {
                            return null;
                        }
                        break;
                    case '\'':
                        retText.Append(ch);
                        ++curOffset;
                        if (!ReadSingleQuoteString(retText, text, ref curOffset))
                        {
                            return null;
                        }
                        break;
                        
                    // Trace for "a--x\nb" with offset 5: "a" is copied and "--" lowers the offset
                    // to 3. ReadToEOL consumes "x" and the newline, lowering it to 1. Then "b" is
                    // copied, giving "ab" with offset 1, which points at "b". The newline that
                    // ends the comment is dropped as well.
                    case '-':
                        if (curOffset + 1 < text.Length &&
                            text[curOffset + 1] == '-')
                        {
                            offset -= 2;
                            curOffset += 2;
                            if (!ReadToEOL(text, ref curOffset, ref offset))
                            {
                                return null;
                            }
                        }
                        else
                        {
                            retText.Append(ch);
                            ++curOffset;
                        }
                        break;
                    case '/':
                        if (curOffset + 1 < text.Length &&
                            text[curOffset + 1] == '*')
                        {
                            offset -= 2;
                            curOffset += 2;
                            if (!ReadMultiLineComment(text, ref curOffset, ref offset))
                            {
                                return null;
                            }
                        }
                        else
                        {
                            retText.Append(ch);
                            ++curOffset;
                        }
                        break;
                    default:
                        retText.Append(ch);
                        ++curOffset;
                        break;
                }
            }
            return retText.ToString();
        }

        /// <summary>
        /// Returns true once a newline is consumed. It returns false if the bound is reached first,
        /// which means the caret is still on the comment line.
        /// </summary>
        private bool ReadToEOL(string text, ref int curOffset, ref int offset)
        {
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset++];
                --offset;
                if (ch == '\n')
                {
                    return true;
                }
            }
            return false;
        }

        private bool ReadDoubleQuoteString(StringBuilder outText, string text, ref int curOffset)
        {
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset++];
                outText.Append(ch);
                if (ch == '"')
                {
                    return true;
                }
                // A backslash copies the next character unchecked, so an escaped quote does not
                // end the literal. This happens only while that character is within the bound.
                if (ch == '\\' && curOffset <= initialOffset)
                {
                    outText.Append(text[curOffset++]);
                }
            }
            return false;
        }

        private bool ReadSingleQuoteString(StringBuilder outText, string text, ref int curOffset)
        {
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset++];
                outText.Append(ch);
                if (ch == '\'')
                {
                    return true;
                }

                if (ch == '\\' && curOffset <= initialOffset)
                {
                    outText.Append(text[curOffset++]);
                }
            }
            return false;
        }

        private bool ReadMultiLineComment(string text, ref int curOffset, ref int offset)
        {
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset++];
                --offset;
                // The closing slash is checked against the text length, not the bound. A "*" at
                // the bound followed by "/" therefore still counts as closed, and the offset drops
                // by one more.
                if (ch == '*' && curOffset < text.Length && text[curOffset] == '/')
                {
                    ++curOffset;
                    --offset;
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
