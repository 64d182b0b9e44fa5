/*
 * Maps a database engine to its provider object. It can start from a server, which is handed to
 * the provider, or from a bare engine value. Each call creates a new provider, and engines other
 * than PostgreSQL and SQL Server raise NotImplementedException.
 */
using System;
using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Data.PostgreSql;
using DbStudio.Data.SqlServer;

namespace DbStudio.Data.Common
{
    class DbEngineProviderFactory
    {
        /// <summary>
        /// Reads the engine from the server and passes the server itself to the provider
        /// constructor.
        /// </summary>
        internal IDbEngineProvider GetDbEngineProvider(IServer server)
        {
            switch (server.DbEngine)
            {
                case DbEngine.PostgreSql:
                    return new DbStudio.Data.PostgreSql.PostgreSqlProvider(server);
                case DbEngine.SqlServer:
                    return new DbStudio.Data.SqlServer.SqlServerProvider(server);
                default:
                    throw new NotImplementedException("DatabaseProvider not implemented for " + server.DbEngine.ToString());
            }
        }

        /// <summary>
        /// Used when only the engine is known; the provider receives the engine value instead of a
        /// server.
        /// </summary>
        internal IDbEngineProvider GetDbEngineProvider(DbEngine dbEngine)
        {
            switch (dbEngine)
            {
                case DbEngine.PostgreSql:
                    return new DbStudio.Data.PostgreSql.PostgreSqlProvider(dbEngine);
                case DbEngine.SqlServer:
                    return new DbStudio.Data.SqlServer.SqlServerProvider(dbEngine);
                default:
                    throw new NotImplementedException("DatabaseProvider not implemented for " + dbEngine.ToString());
            }
        }
    }
}
