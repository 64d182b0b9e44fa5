using System.Collections.Generic;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;

namespace DbStudio.Data.CodeCompletion
{
    /// <summary>
    /// Base of the engines' completion providers. Each time the completion window asks, the list
    /// is cleared and the subclass fills it again for the text area and the typed character.
    /// </summary>
    internal abstract class AbstractCodeCompletionDataProvider : ICompletionDataProvider
    {
        protected string preSelection;

        protected List<ICompletionData> _completionData = new List<ICompletionData>();

        public string PreSelection
        {
            get { return preSelection; }
        }

        public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            _completionData.Clear();
            GenerateCompletionData(textArea, charTyped);
            return _completionData.ToArray();
        }

        protected abstract void GenerateCompletionData(TextArea textArea, char charTyped);

        public bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key)
        {
            return data.InsertAction(textArea, key);
        }
    }
}
