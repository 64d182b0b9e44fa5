/*
 * A language registered in one database, known only by its name.
 */
namespace DbStudio.Data
{
	internal class Language : DatabaseChild, ILanguage
	{
		private IDatabase _database;

		public Language(string name, IDatabase database) : base(name, database)
		{
			this._database = database;
		}
	}
}
