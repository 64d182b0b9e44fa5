/*
 * Finds expressions in PostgreSQL text. FilterComments carries the logic: it copies the text up to
 * an offset, drops line and block comments, keeps string literals, and moves the offset back by
 * the number of removed characters so it still points at the same character. Its helpers share
 * initialOffset and advance the caller's positions by reference.
 */
using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Dom;
using System;
using System.Text;

namespace DbStudio.Data.PostgreSql.Dom
{
    internal class PostgreSqlExpressionFinder : IExpressionFinder
    {
        /// <summary>
        /// The offset as passed in; every scan stops after this index, even after offset itself has
        /// been reduced.
        /// </summary>
        int initialOffset;

        public ExpressionResult FindExpression(string text, int offset)
        {
            string expression = String.Empty;

            return new ExpressionResult(expression);
        }

        public ExpressionResult FindFullExpression(string text, int offset)
        {
            return new ExpressionResult(text);
        }

        public string RemoveLastPart(string expression)
        {
            return expression;
        }

        //Filter out comments and their positions
        public string FilterComments(string text, ref int offset)
        {
            // An offset at or past the end has no character to stop on.
            if (text.Length <= offset)
            {
                return null;
            }

            initialOffset = offset;
            StringBuilder outText = new StringBuilder();
            int curOffset = 0;
            // Inclusive bound, so the character at the offset is copied too. Example: "a--x\nb"
            // with offset 5 drops "--x\n", giving "ab" and offset 1, still on "b".
            while (curOffset <= initialOffset)
            {
                char ch = text[curOffset];
                switch (ch)
                {
                    case '\'':
                        outText.Append(ch);
                        ++curOffset;
                        // Null when the literal is still open at the offset, that is, the offset
                        // lies inside a string.
                        if (!ReadSingleQuoteString(outText, text, ref curOffset))
                        {
                            return null;
                        }

                        continue;
                    case '-':
                        if (curOffset + 1 < text.Length && text[curOffset + 1] == '-')
                        {
                            // The two comment-opening characters are removed, so the offset moves
                            // back by two before the rest is skipped.
                            offset -= 2;
                            curOffset += 2;
                            // Null when no newline appears by the offset, meaning the offset is
                            // inside this comment.
                            if (!ReadToEOL(text, ref curOffset, ref offset))
                            {
                                return null;
                            }

                            continue;
                        }
                        break;
                    case '/':
                        if (curOffset + 1 < text.Length && text[curOffset + 1] == '*')
                        {
                            offset -= 2;
                            curOffset += 2;
                            if (!ReadMultiLineComment(text, ref curOffset, ref offset))
                            {
                                return null;
                            }

                            continue;
                        }
                        break;
                }

                outText.Append(ch);
                ++curOffset;
            }

            return outText.ToString();
        }

        private bool ReadToEOL(string text, ref int curOffset, ref int offset)
        {
            while (curOffset <= initialOffset)
            {
                // The newline is consumed and counted too, so it is dropped along with the
                // comment.
                char ch = text[curOffset++];
                --offset;
                if (ch == '\n')
                {
                    return true;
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

                // A backslash copies the next character unread, so an escaped quote does not end
                // the string.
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
                // The closing slash may sit just past initialOffset; it is checked against the
                // text length instead.
                if (ch == '*' && curOffset < text.Length && text[curOffset] == '/')
                {
                    ++curOffset;
                    --offset;
                    return true;
                }
            }

            return false;
        }
    }

}
