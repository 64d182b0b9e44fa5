/*
 * Builds and fills the root node of the file browser.
 */
using System;
using System.Windows.Forms;
using static System.Environment;
using System.IO;

using DbStudio.Core;

namespace DbStudio.FileBrowser
{
	/// <summary>
	/// Root node; its children are desktop and documents where those folders exist, then each drive.
	/// </summary>
	internal class MyComputerNode : BaseFileNode
	{
		public MyComputerNode()
		{
			this.Text = "My Computer";
			this.ImageKey = ImageMyComputer;
			this.SelectedImageKey = ImageMyComputer;
		}

		public override void PopulateChildren()
		{
			try
			{
				this.Nodes.Clear();
				// Each special folder is added only if it exists on disk.
				if (Directory.Exists(GetFolderPath(SpecialFolder.DesktopDirectory)))
					Nodes.Add(new SpecialDirectoryNode(SpecialFolder.DesktopDirectory));
				if (Directory.Exists(GetFolderPath(SpecialFolder.Personal)))
					Nodes.Add(new SpecialDirectoryNode(SpecialFolder.Personal));

				DriveInfo[] drives = DriveInfo.GetDrives();
				string		label;
				DriveNode	driveNode;
				bool		showFixedDrivesOnly;

				// The option is read once per fill, so the tree shows a change only after it is
				// filled again.
				showFixedDrivesOnly = FileBrowserOptions.ShowFixedDrivesOnly;

				foreach(DriveInfo drive in drives)
				{
					if (showFixedDrivesOnly && drive.DriveType != DriveType.Fixed)
						continue;

					// Reading the label can throw, for example on a drive that is not ready; such
					// drives get an empty label.
					try {label = drive.VolumeLabel;}
					catch {label = string.Empty;}

					driveNode = new DriveNode(drive.Name, label, drive);
					Nodes.Add(driveNode);
				}

				PrepareChildren();
				Expand();
			}
			catch (Exception e)
			{
				// Any failure is shown as a warning, and the nodes added before it stay in place.
				MessageBox.Show(e.Message, ApplicationEx.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}		
		}
	}
}
