/*
 * Event data for opening a file: its path, and whether to open it with the current connection.
 */
using System;

namespace DbStudio.FileBrowser
{
	internal class OpenFileEventArgs : EventArgs
	{
		private string _fileName;
		private bool _useCurrentConnection;

		public OpenFileEventArgs(string fileName, bool useCurrentConnection)
		{
			this._fileName = fileName;
			this._useCurrentConnection = useCurrentConnection;
		}

		public string FileName
		{
			get {return _fileName;}
		}

		public bool UseCurrentConnection
		{
			get {return _useCurrentConnection;}
		}
	}
}
