/*
 * Holds one query's text, its file name and path, saved and dirty flags, language and connection
 * name.
 */
namespace DbStudio.Core.Persistence
{
	internal class SavedQuery
	{
		internal string			FileName { get; set; }

		internal string			FilePath { get; set; }

		internal string			Text { get; set; }

		internal bool			IsSaved { get; set; }

		internal bool			IsDirty { get; set; }

		internal string			Language { get; set; }

		internal string			ConnectionName { get; set; }
	}
}
