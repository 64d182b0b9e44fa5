/*
 * A server-explorer tree node with no icon, no server child (the property returns null) and an
 * empty context menu; callers reading ServerChild must allow for null.
 */
using System.Windows.Forms;

using ICSharpCode.TextEditor.Document;

using DbStudio.Gui;
using DbStudio.TextEditor;
using DbStudio.Data;
using DbStudio.Core;
using Npgsql;

namespace DbStudio.ServerExplorer
{
   internal class EmptyNode : BaseNode
   {
      public EmptyNode()
         : base()
      {
         this.ImageKey = string.Empty;
         this.SelectedImageKey = string.Empty;
      }

      protected internal override IServerChild ServerChild
      {
         get
         {
            return null;
         }
      }

      protected override void InitializeContextMenu()
      {
      }
   }
}
