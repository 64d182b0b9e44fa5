/*
 * A foreign data wrapper of one database, known only by its name.
 */
namespace DbStudio.Data
{
	internal class ForeignDataWrapper : DatabaseChild, IForeignDataWrapper
	{
		private IDatabase _database;

		public ForeignDataWrapper(string name, IDatabase database) : base(name, database) {
			this._database = database;
		}
	}
}
