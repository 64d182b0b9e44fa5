/*
 * Contract for reacting to a character typed in the editor; it returns whether the keypress was
 * handled.
 */
using DbStudio.TextEditor;

namespace DbStudio.Data.CodeCompletion
{
    internal interface ICodeCompletionBinding
    {
        bool HandleKeyPress(DbStudioEditorControl editor, char ch);
    }
}
