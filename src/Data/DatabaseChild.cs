/*
 * Base for objects that live in one database. It takes its server from that database and keeps the
 * database for navigation.
 */
namespace DbStudio.Data
{
	internal abstract class DatabaseChild : ServerChild, IDatabaseChild {
		private IDatabase _database;

		public string Alias { get; set; }

		public DatabaseChild(string name, IDatabase database) : base(name, database.Server) {
			this.Name = name;
			this._database = database;
		}

		public IDatabase Database {
			get { return _database; }
		}
	}
}
