/*
 * Drives code completion in the PostgreSQL editor. On a letter, underscore, space or dot, when
 * typing completion is on or Control is held, it takes the word before the caret, builds a
 * completion provider from the server and that word, and opens the completion window, unless the
 * caret sits inside a comment. Every key or case it declines goes to the base binding.
 */
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using DbStudio.Data.Common;
using DbStudio.TextEditor;
using DbStudio.Data.PostgreSql.Dom;
using DbStudio.Data.PostgreSql.CodeCompletion;
using DbStudio.Core;
using DbStudio.Data.CodeCompletion;

namespace DbStudio.Data.PostgreSql.CodeCompletion
{
    class PostgreSqlCompletionBinding : DefaultCodeCompletionBinding
    {
        /// <summary>
        /// Server given to each completion provider it creates; set once in the constructor.
        /// </summary>
        private IServer _server;
        public PostgreSqlCompletionBinding(IServer server) 
        {
            _server = server;
        }

        public override bool HandleKeyword(DbStudioEditorControl editor, string word)
        {
            return base.HandleKeyword(editor, word);
        }

        public override bool HandleKeyPress(DbStudioEditorControl editor, char ch)
        {
            if (char.IsLetter(ch) || ch == '_' || ch == ' ' || ch == '.')
            {

                // Ctrl+Space (Control held) opens the list even when completing while typing is off.
                if (CodeCompletionOptions.CompleteWhenTyping || System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {

                    string stmt = string.Empty;

                    if (!IsInComment(editor))
                    {
                        stmt = editor.GetWordBeforeCaret();

                        ICompletionDataProvider completionDataProvider = new PostgreSqlCompletionProvider(_server, stmt);
                        editor.ShowCompletionWindow(completionDataProvider, ch);
                        return true;
                    }
                }
            }
            return base.HandleKeyPress(editor, ch);
        }


        private bool IsInComment(DbStudioEditorControl editor)
        {
            PostgreSqlExpressionFinder exprFinder = new PostgreSqlExpressionFinder();
            // Offset of the last character before the caret, so the text passed runs from the
            // start of the document up to the caret and is empty when the caret is at offset 0. A
            // null result from FilterComments is read as the caret lying inside a comment.
            int carOffset = editor.ActiveTextAreaControl.Caret.Offset - 1;
            return (exprFinder.FilterComments(editor.Document.GetText(0, carOffset + 1), ref carOffset) == null);
        }
    }
}
