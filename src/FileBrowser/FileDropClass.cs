/*
 * Holds the array of file paths that a dragged folder node carries.
 */
namespace DbStudio.FileBrowser
{
	internal class FileDropClass {
		public FileDropClass(string[] fileNames) {
			this._fileNames = fileNames;
		}
		
		private string[] _fileNames;

		internal string[] FileNames	{
			get { return this._fileNames; }
		}
	}
}
