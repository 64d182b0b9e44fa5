/*
 * A folder node for the desktop or documents folder. Its path comes from the system, and its label
 * and icon from the kind of folder.
 */
using System;
using System.Windows.Forms;
using static System.Environment;


namespace DbStudio.FileBrowser
{
	internal class SpecialDirectoryNode : DirectoryNode
	{
		/// <summary>
		/// The base gets an empty name and path, and both are replaced just below.
		/// </summary>
		public SpecialDirectoryNode(SpecialFolder specialFolder) : base(string.Empty, string.Empty)
		{
			this.Text = GetTextFromSpecialFolder(specialFolder);
			this.FullName = GetFolderPath(specialFolder);
			
			string imageKey = GetImageKeyFromSpecialFolder(specialFolder);

			this.ImageKey = imageKey;
			this.SelectedImageKey = imageKey;
		}

		private string GetTextFromSpecialFolder(SpecialFolder specialFolder)
		{
			switch (specialFolder)
			{
				case SpecialFolder.Personal:
					return "My Documents";
				case SpecialFolder.DesktopDirectory:
					// The desktop's label is the ImageDesktop key string itself.
					return ImageDesktop;
				default:
					// Any other folder gets an empty label, and an empty icon key below.
					return string.Empty;
			}
		}

		private string GetImageKeyFromSpecialFolder(SpecialFolder specialFolder)
		{
			switch (specialFolder)
			{
				case SpecialFolder.Personal:
					return ImageMyDocuments;
				case SpecialFolder.DesktopDirectory:
					return ImageDesktop;
				default:
					return string.Empty;
			}
		}
	}
}
