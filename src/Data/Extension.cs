/*
 * An extension of one database, holding its default and installed versions and a comment.
 */
namespace DbStudio.Data
{
	internal class Extension : DatabaseChild, IExtension
	{
		private IDatabase _database;

		internal string DefaultVersion { get; set; }
		internal string InstalledVersion { get; set; }
		internal string Comment { get; set; }

		public Extension(string name, string defaultVersion, string installedVersion, string comment, IDatabase database) : base(name, database)
		{
			this._database = database;
			this.DefaultVersion = defaultVersion;
			this.InstalledVersion = installedVersion;
			this.Comment = comment;
		}

		public override string FullName {
			get {
				// A blank installed version means not installed. Extension "x" with version "1.2"
				// shows as "x (1.2)"; without a version it shows as "x".
				if (!string.IsNullOrWhiteSpace(InstalledVersion))
					return Name + " (" + InstalledVersion + ")";

				return Name;
			}
		}

		internal bool IsInstalled {
			get { return !string.IsNullOrWhiteSpace(InstalledVersion); }
		}
	}
}
