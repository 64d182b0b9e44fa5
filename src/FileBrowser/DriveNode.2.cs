using System.Windows.Forms;
using System.IO;

using DbStudio.Core;

namespace DbStudio.FileBrowser
{
	/// <summary>
	/// Node for one drive root.
	/// </summary>
	internal class DriveNode : BaseFileNode
	{
		public DriveNode(string name, string volumeLabel, DriveInfo driveInfo) : base()
		{
			// A label is added only when non-empty, giving for example "C:\ (System)".
			if (volumeLabel != null && volumeLabel.Length > 0)
				name += " (" + volumeLabel + ")";
			
			this.Text = name;

			this.ImageKey = ImageDrive;
			this.SelectedImageKey = ImageDrive;
		}
	}
}
