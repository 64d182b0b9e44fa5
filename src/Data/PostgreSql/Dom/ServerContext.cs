/*
 * Plain holder for a resolved server, database, user and schema object. The constructor fills it,
 * the properties can replace each value, and ServerContextResolver builds it from a dotted name.
 */
using DbStudio.Core;
using DbStudio.Data.Common;

namespace DbStudio.Data.PostgreSql.Dom
{
    class ServerContext
    {
        private IServer _server;
        private IDatabase _database;
        private User _user;
        private SchemaChild _dbobject;

        /// <summary>
        /// No argument is checked, so any of the four may be null.
        /// </summary>
        public ServerContext(IServer server, IDatabase database, User user, SchemaChild dbObject)
        {
            this._server = server;
            this._database = database;
            this._user = user;
            this._dbobject = dbObject;
        }

        public IServer Server
        {
            get { return _server; }
            set { _server = value; }
        }


        public IDatabase Database
        {
            get { return _database; }
            set { _database = value; }
        }

        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        public SchemaChild DBObject
        {
            get { return _dbobject; }
            set { _dbobject = value; }
        }
    }
}
