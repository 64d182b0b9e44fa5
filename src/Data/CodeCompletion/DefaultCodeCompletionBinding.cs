using DbStudio.TextEditor;

namespace DbStudio.Data.CodeCompletion
{
    /// <summary>
    /// Base of the engines' completion bindings. It handles no key and no keyword itself, so a
    /// key the engine's binding passes on is typed as normal text.
    /// </summary>
    internal class DefaultCodeCompletionBinding : ICodeCompletionBinding
    {
        public virtual bool HandleKeyPress(DbStudioEditorControl editor, char ch)
        {
            return false;
        }

        public virtual bool HandleKeyword(DbStudioEditorControl editor, string word)
        {
            return false;
        }
    }
}
