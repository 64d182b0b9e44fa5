using System;
using System.Collections.Generic;

namespace DbStudio.Core
{
	/// <summary>
	/// The recently opened files, newest first, at most MaxLength of them. It is stored as a
	/// Properties entry that lists the names separated by '|'.
	/// </summary>
	internal class RecentOpen
	{
		internal const int MaxLength = 10;

		readonly List<string> recentFiles = new List<string>();

		internal IList<string> RecentFiles
		{
			get { return recentFiles.AsReadOnly(); }
		}

		/// <summary>
		/// Moves the file to the top, dropping the oldest entry past MaxLength.
		/// </summary>
		internal void AddLastFile(string fileName)
		{
			recentFiles.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
			recentFiles.Insert(0, fileName);
			if (recentFiles.Count > MaxLength)
				recentFiles.RemoveRange(MaxLength, recentFiles.Count - MaxLength);
		}

		internal static RecentOpen FromProperties(Properties properties)
		{
			RecentOpen recentOpen = new RecentOpen();
			foreach (string fileName in properties.Get("Files", string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
				recentOpen.recentFiles.Add(fileName);
			return recentOpen;
		}

		internal Properties ToProperties()
		{
			Properties properties = new Properties();
			properties.Set("Files", string.Join("|", recentFiles));
			return properties;
		}
	}
}
