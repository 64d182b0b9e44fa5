/*
 * Helpers for the file browser that list a folder's query files and choose an icon key from an
 * extension.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DbStudio.Core;

namespace DbStudio.FileBrowser
{
	internal static class FileProvider
	{
		internal static FileInfo[] GetFiles(DirectoryInfo directory)
		{
			string[]			formats;
			FileInfo[]			files;
			List<FileInfo>		infos;

			// The pattern string is split on semicolons and each pattern's matches are appended in
			// turn; here it yields the single pattern "*.sql".
			formats = "*.sql".Split(";".ToCharArray());
			infos = new List<FileInfo>();

			foreach (string format in formats)
			{
				// Only this folder is searched, not its subfolders.
				files = directory.GetFiles(format);

				foreach (FileInfo info in files)
					infos.Add(info);
			}

			return infos.ToArray();
		}

		/// <summary>
		/// The match is exact and case-sensitive, so ".SQL" gets the generic "TextFile" key.
		/// </summary>
		internal static string GetImageKeyFromFileExtension(string extension) {
			if (extension == ".sql") {
				return BaseFileNode.ImageQueryFile;
			}

			return "TextFile";
		}
	}
}
