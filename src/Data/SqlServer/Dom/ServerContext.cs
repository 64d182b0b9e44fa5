/*
 * Holds one resolved position in the server object tree: a server, a database, a user and a schema
 * object, each given to the constructor and replaceable afterwards through its matching property.
 */
using DbStudio.Data.Common;

namespace DbStudio.Data.SqlServer.Dom
{
    class ServerContext
    {
        private IServer _server;
        private IDatabase _database;
        private User _user;
        private SchemaChild _dbobject;

        /// <summary>
        /// No argument is checked, so any of the four parts may be null.
        /// </summary>
        public ServerContext(IServer server, IDatabase database, User user, SchemaChild dbObject)
        {
            _server = server;
            _database = database;
            _user = user;
            _dbobject = dbObject;
        }

        public IServer Server { get => _server; set => _server = value; }
        public IDatabase Database { get => _database; set => _database = value; }
        public User User { get => _user; set => _user = value; }
        public SchemaChild DBObject { get => _dbobject; set => _dbobject = value; }
    }
}
