/*
 * Completion entries built on the text editor's DefaultCompletionData, with constructors that pass
 * the display text, inserted text, description and image index to the base.
 */
using ICSharpCode.TextEditor.Gui.CompletionWindow;

namespace DbStudio.Data.CodeCompletion {

    internal class ObjectCompletionData : DefaultCompletionData {

        public ObjectCompletionData() {
        }

        /// <summary>
        /// The inserted text equals the shown text, and requireDelimiter is false unless the last
        /// constructor is used.
        /// </summary>
        public ObjectCompletionData(string text, string description, int imageIndex)
        : base(text, text, description, imageIndex, false) {
        }

        public ObjectCompletionData(string text, string substitutionText, string description, int imageIndex) 
        : base(text, substitutionText, description, imageIndex, false) { 
        }

        public ObjectCompletionData(string text, string description, int imageIndex, bool requireDelimiter)
        : base(text, text, description, imageIndex, requireDelimiter) {
        }

    }

}
