using System;

namespace DbStudio.Core
{
	/// <summary>
	/// Where the program keeps its per-user files: the folder named after the application under the
	/// user's application data folder.
	/// </summary>
	internal static class FileUtility
	{
		internal static string AppDataBasePath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
		}

		internal static string AppDataDirectory
		{
			get { return ApplicationName; }
		}

		internal static string ApplicationName
		{
			get { return ApplicationEx.ProductName; }
		}
	}
}
