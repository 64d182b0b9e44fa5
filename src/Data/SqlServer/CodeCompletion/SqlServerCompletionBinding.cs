/*
 * Hooks SQL Server code completion into the editor. When a letter, underscore, space or dot is
 * typed, and completion while typing is on or Control is held, it takes the word before the caret
 * and opens a completion window filled by a SqlServerCompletionProvider. IsInComment uses the
 * expression finder's comment filter, which returns null when the caret is inside a comment or an
 * unclosed quoted string; in that case the key goes to the base binding.
 */
using System;
using DbStudio.Data.CodeCompletion;
using DbStudio.Data.Common;
using DbStudio.Data.SqlServer.Dom;
using DbStudio.TextEditor;

namespace DbStudio.Data.SqlServer.CodeCompletion
{
    internal class SqlServerCompletionBinding : DefaultCodeCompletionBinding
    {
        private IServer _server;
        
        public SqlServerCompletionBinding(IServer server)
		{
            this._server = server;
		}

        public override bool HandleKeyword(DbStudioEditorControl editor, string word)
        {
            return base.HandleKeyword(editor, word);
        }
        
        public override bool HandleKeyPress(DbStudioEditorControl editor, char ch)
        {
            // The dot is included so that typing "orders." can list that object's columns.
            if (Char.IsLetter(ch) || ch == '_' || ch == ' ' || ch == '.')
            {
                // Ctrl+Space (Control held) opens the list even when completing while typing is off.
                if (Core.CodeCompletionOptions.CompleteWhenTyping || System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {
                    var token = string.Empty;
                    if (!this.IsInComment(editor))
                    {
                        // The provider trims and lowercases this word before choosing which items
                        // to offer.
                        token = editor.GetWordBeforeCaret();
                        var cdp = new SqlServerCompletionProvider(this._server, token);
                        editor.ShowCompletionWindow(cdp, ch);
                        return true;
                    }
                }
            }
            
            return base.HandleKeyPress(editor, ch);
        }

        private bool IsInComment(DbStudioEditorControl editor)
        {
            var expFinder = new SqlServerExpressionFinder();
            var offset = editor.ActiveTextAreaControl.Caret.Offset - 1;
            var txtFiltered = expFinder.FilterComments(editor.Document.GetText(0, offset + 1), ref offset);
            return txtFiltered == null;
        }
    }
}
