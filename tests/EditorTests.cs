/*
 * Each test builds a DbStudioEditorControl with some text and a caret offset, then drives one
 * editor command: line selection, line copy and paste, delete, case change, the word before the
 * caret, a wrapping find and the highlighting chosen per language. Only the clipboard test runs on
 * the UI thread through TestEnvironment.Invoke, and the others use the control on the test thread.
 */
using DbStudio.TextEditor;
using Xunit;

namespace DbStudio.Tests
{
   /// <summary>The editor's own commands, on a real DbStudioEditorControl.</summary>
   public class EditorTests
   {
      public EditorTests()
      {
         TestEnvironment.Start();
      }

      static DbStudioEditorControl Editor(string text, int caret)
      {
         var editor = new DbStudioEditorControl();
         editor.Text = text;
         // The offset counts characters from the start of the text, line breaks included, so
         // offset 1 in "one\ntwo" falls after the first "o".
         editor.ActiveTextAreaControl.Caret.Offset = caret;
         return editor;
      }

      [Fact]
      public void SelectLineSkipsLeadingEmptyLines()
      {
         var editor = Editor("\n\nSELECT 1\nSELECT 2", 0);
         editor.SelectLine(0, true);
         Assert.Equal("SELECT 1", editor.SelectedText);
         editor.SelectLine(1, false);
         Assert.Equal(string.Empty, editor.SelectedText);
      }

      [Fact]
      public void CopyWithoutSelectionTakesTheLineAndPastePutsItAbove()
      {
         // The clipboard is used on the UI thread, whose message loop answers the X selection.
         TestEnvironment.Invoke(() =>
         {
            var editor = Editor("one\ntwo", 1);
            editor.Copy();
            editor.Paste();
            Assert.Equal("one\none\ntwo", editor.Text);
            Assert.Equal(1, editor.ActiveTextAreaControl.Caret.Line);
            Assert.Equal(1, editor.ActiveTextAreaControl.Caret.Column);
         });
      }

      [Fact]
      public void DeleteAtLineEndJoinsTheLines()
      {
         var editor = Editor("ab\r\ncd", 2);
         // Offset 2 is at the end of "ab", before "\r\n". The first Delete removes both characters
         // of the break, and the second removes "c".
         editor.Delete();
         Assert.Equal("abcd", editor.Text);
         editor.Delete();
         Assert.Equal("abd", editor.Text);
      }

      [Fact]
      public void CaseConversionKeepsTheSelection()
      {
         var editor = Editor("select * from t", 0);
         editor.Select(0, 6);
         editor.MakeSelectionUppercase();
         Assert.Equal("SELECT * from t", editor.Text);
         Assert.Equal("SELECT", editor.SelectedText);
         // Select takes a start and a length, so 9 and 6 cover "from t". That text is already
         // lowercase, so the text is unchanged and the selection keeps its start and length.
         editor.Select(9, 6);
         editor.MakeSelectionLowercase();
         Assert.Equal("SELECT * from t", editor.Text);
         Assert.Equal(9, editor.SelectionStart);
         Assert.Equal(6, editor.SelectionLength);
      }

      [Fact]
      public void GetWordBeforeCaret()
      {
         var editor = Editor("select * from ", 14);
         // At offset 14 the result is "from " with its trailing space. At offset 11 it is only the
         // part before the caret, "fr". After a quoted literal it is empty.
         Assert.Equal("from ", editor.GetWordBeforeCaret());
         editor.ActiveTextAreaControl.Caret.Offset = 11;
         Assert.Equal("fr", editor.GetWordBeforeCaret());
         editor = Editor("where a = 'x' ", 14);
         Assert.Equal(string.Empty, editor.GetWordBeforeCaret());
      }

      [Fact]
      public void FindNextWrapsToTheStart()
      {
         var editor = Editor("foo bar\nFoo", 0);
         var find = new FindForm(editor);
         find.SetText("foo");
         // Starting from index 1 skips the match at offset 0. The search ignores case, so the next
         // match is "Foo" at offset 8, and the one after that wraps to offset 0.
         find.CurrentIndex = 1;
         find.FindNext();
         Assert.Equal(8, editor.SelectionStart);
         Assert.Equal("Foo", editor.SelectedText);
         find.FindNext();
         Assert.Equal(0, editor.SelectionStart);
         Assert.Equal("foo", editor.SelectedText);
      }

      [Theory]
      [InlineData(100, "PostgreSql")]
      [InlineData(101, "SqlServer")]
      [InlineData(200, "CSharp")]
      [InlineData(0, "Default")]
      public void HighlightingFollowsTheLanguage(int language, string strategy)
      {
         // The number is cast straight to EditorLanguage. Each of the four values maps to the
         // strategy named in its data row, and turning highlighting off gives Default in each
         // case.
         var editor = new DbStudioEditorControl { EditorLanguage = (EditorLanguage)language };
         Assert.Equal(strategy, editor.Document.HighlightingStrategy.Name);
         editor.EnableSyntaxHighlighting = false;
         Assert.Equal("Default", editor.Document.HighlightingStrategy.Name);
      }
   }
}
