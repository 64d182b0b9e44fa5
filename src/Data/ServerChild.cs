/*
 * Root of the object tree: each object keeps its server and name, and full and display names
 * default to the name. SafeName asks the server's language provider to quote the name, so it needs
 * a server.
 */
namespace DbStudio.Data {
	internal abstract class ServerChild : IServerChild {
		private IServer _server;

		public virtual uint Oid { get; set; }

		public virtual string Name { get; set; }

		public virtual string FullName {
			get { return Name; }
		}

		public virtual string DisplayName {
			get { return Name; }
		}
		public virtual string SafeName {
			get { return Server.DbProvider.LanguageProvider.GetSafeObjectName(Name); }
		}

		public ServerChild(string name, IServer server) {
			this.Name = name;
			this._server = server;
		}

		public virtual IServer Server {
			get { return _server; }
		}

		public override string ToString() {
			return FullName;
		}
	}
}
