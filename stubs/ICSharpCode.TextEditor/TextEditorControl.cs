// Part of a small stand-in for ICSharpCode.TextEditor, which is not available here.
using System;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
   /// <summary>An editor control: one document shown in one TextAreaControl inside textAreaPanel.</summary>
   public class TextEditorControl : UserControl
   {
      protected Panel textAreaPanel = new Panel();
      readonly DefaultDocument document = new DefaultDocument();
      readonly TextAreaControl textAreaControl;

      public TextEditorControl()
      {
         textAreaPanel.Dock = DockStyle.Fill;
         Controls.Add(textAreaPanel);
         document.Changed += (offset, removed, inserted) => OnTextChanged(EventArgs.Empty);
         textAreaControl = new TextAreaControl(this) { Dock = DockStyle.Fill };
         textAreaPanel.Controls.Add(textAreaControl);
         InitializeTextAreaControl(textAreaControl);
      }

      /// <summary>Called once the text area control exists, before it is used; derived editors hook its events here.</summary>
      protected virtual void InitializeTextAreaControl(TextAreaControl newControl)
      {
      }

      public TextAreaControl ActiveTextAreaControl { get { return textAreaControl; } }
      public IDocument Document { get { return document; } }
      public string FileName { get; set; }

      public ITextEditorProperties TextEditorProperties
      {
         get { return document.TextEditorProperties; }
         set
         {
            document.TextEditorProperties = value ?? new DefaultTextEditorProperties();
            textAreaControl.TextArea.OptionsChanged();
         }
      }

      public bool IsReadOnly
      {
         get { return document.ReadOnly; }
         set { document.ReadOnly = value; }
      }

      /// <summary>The whole text. Setting it clears undo and selection and puts the caret at the start.</summary>
      public override string Text
      {
         get { return document.TextContent; }
         set
         {
            TextArea textArea = textAreaControl.TextArea;
            textArea.SelectionManager.ClearSelection();
            document.TextContent = value;
            textArea.Caret.Offset = 0;
            textArea.FirstLine = 0;
            textArea.FirstColumn = 0;
         }
      }

      protected override void OnGotFocus(EventArgs e)
      {
         base.OnGotFocus(e);
         textAreaControl.TextArea.Focus();
      }

      // The text area takes drops for the editor: the editor's AllowDrop and drag events apply.
      internal void RaiseDragEnter(DragEventArgs e) { OnDragEnter(e); }
      internal void RaiseDragOver(DragEventArgs e) { OnDragOver(e); }
      internal void RaiseDragDrop(DragEventArgs e) { OnDragDrop(e); }
      internal void RaiseDragLeave(EventArgs e) { OnDragLeave(e); }
   }

   /// <summary>The text area with its scroll bars.</summary>
   public class TextAreaControl : Panel
   {
      readonly VScrollBar vScrollBar = new VScrollBar();
      readonly HScrollBar hScrollBar = new HScrollBar();
      bool adjusting;

      public TextAreaControl(TextEditorControl motherTextEditorControl)
      {
         TextArea = new TextArea(motherTextEditorControl, this);
         DoHandleMousewheel = true;
         Controls.Add(TextArea);
         Controls.Add(vScrollBar);
         Controls.Add(hScrollBar);
         vScrollBar.ValueChanged += (s, e) => { if (!adjusting) TextArea.FirstLine = vScrollBar.Value; };
         hScrollBar.ValueChanged += (s, e) => { if (!adjusting) TextArea.FirstColumn = hScrollBar.Value; };
      }

      public TextArea TextArea { get; private set; }
      public Caret Caret { get { return TextArea.Caret; } }
      public SelectionManager SelectionManager { get { return TextArea.SelectionManager; } }

      /// <summary>When false, the MouseWheel event is raised but the text does not scroll by itself.</summary>
      public bool DoHandleMousewheel { get; set; }

      public void HandleMouseWheel(MouseEventArgs e)
      {
         TextArea.FirstLine -= Math.Sign(e.Delta) * Math.Max(1, SystemInformation.MouseWheelScrollLines);
      }

      public void ScrollTo(int line) { TextArea.ScrollToLine(line); }
      public void ScrollToCaret() { TextArea.ScrollToCaret(); }

      internal void RaiseMouseWheel(MouseEventArgs e) { OnMouseWheel(e); }

      protected override void OnMouseWheel(MouseEventArgs e)
      {
         base.OnMouseWheel(e);
         if (DoHandleMousewheel) HandleMouseWheel(e);
      }

      protected override void OnLayout(LayoutEventArgs levent)
      {
         base.OnLayout(levent);
         int w = SystemInformation.VerticalScrollBarWidth, h = SystemInformation.HorizontalScrollBarHeight;
         int width = Math.Max(0, ClientSize.Width - w), height = Math.Max(0, ClientSize.Height - h);
         TextArea.SetBounds(0, 0, width, height);
         vScrollBar.SetBounds(width, 0, w, height);
         hScrollBar.SetBounds(0, height, width, h);
         AdjustScrollBars();
      }

      internal void AdjustScrollBars()
      {
         if (TextArea == null) return; // while the text area is being built
         adjusting = true;
         try
         {
            Adjust(vScrollBar, TextArea.Document.TotalNumberOfLines, TextArea.VisibleLineCount, TextArea.FirstLine);
            Adjust(hScrollBar, TextArea.MaxLineWidth + 1, TextArea.VisibleColumnCount, TextArea.FirstColumn);
         }
         finally
         {
            adjusting = false;
         }
      }

      static void Adjust(ScrollBar bar, int count, int visible, int value)
      {
         // The last line (or column) can be scrolled to the top (or left).
         bar.Minimum = 0;
         bar.LargeChange = Math.Max(1, visible);
         bar.Maximum = Math.Max(0, count - 1) + bar.LargeChange - 1;
         bar.Value = Math.Max(0, Math.Min(value, count - 1));
      }
   }
}
