/*
 * Shows a drive root as a folder node, with a drive icon and a label built from the volume label
 * and drive name.
 */
using System;
using System.IO;

namespace DbStudio.FileBrowser
{
	internal class DriveNode : DirectoryNode {
		/// <summary>
		/// The unmodified name, such as "C:\", goes to base as the path. The trailing backslash is
		/// trimmed only for display, so label "System" gives "System (C:)".
		/// </summary>
		public DriveNode(string name, string volumeLabel, DriveInfo driveInfo) : base(name, name) {
			if(name.EndsWith("\\")) {
				name = name.Substring(0, name.Length - 1);
			}
			if(volumeLabel == null || volumeLabel.Length == 0) {
				this.Text = name; 
			}
			else {
				this.Text = string.Format("{0} ({1})", volumeLabel, name);
			}
			_driveInfo = driveInfo;
			ImageKey = ImageDrive;
			SelectedImageKey = ImageDrive;
		}

		private DriveInfo _driveInfo;

	}
}
