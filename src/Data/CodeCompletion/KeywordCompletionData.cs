using DbStudio.Core;
using ICSharpCode.TextEditor.Gui.CompletionWindow;

namespace DbStudio.Data.CodeCompletion {

    /// <summary>
    /// Completion item for a keyword. It carries no description.
    /// </summary>
    internal class KeywordCompletionData : DefaultCompletionData {

        public KeywordCompletionData(string text) : this(text, text) {
        }

        public KeywordCompletionData(string text, string substitutionText) : this(text, substitutionText, 0) {
        }

        public KeywordCompletionData(string text, string substitutionText, int imageIndex) {
            // The displayed and the inserted text follow the option. It is read once at
            // construction, so a later change affects only new items.
            this.Text = CodeCompletionOptions.KeywordsInUppercase ? text.ToUpper() : text;
            SubstitutionText = CodeCompletionOptions.KeywordsInUppercase ? substitutionText.ToUpper() : substitutionText; 
            description = string.Empty;
            this.imageIndex = imageIndex;
        }

    }

}
