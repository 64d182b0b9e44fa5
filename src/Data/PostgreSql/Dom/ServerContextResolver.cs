/*
 * Turns a dotted name into a ServerContext by checking each part against the registered server
 * names.
 */
using DbStudio.Data.Common.Dom;
using DbStudio.Data.Common;

namespace DbStudio.Data.PostgreSql.Dom
{
    static class ServerContextResolver
    {
   
        internal static ServerContext Resolve(string input, IServer currentServer)
        {
            // Null or empty input gives a null context rather than one for the current server.
            if (input == null || input.Length == 0) return null;

            string[] parts = input.Split(".".ToCharArray());
            IServer server = null;
            IDatabase database = null;
            User user = null;
            SchemaChild dbobject = null;
            // The language provider for the current server's engine unquotes each part before the
            // lookup; an unsupported engine throws here.
            ILanguageProvider provider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(currentServer).LanguageProvider;

            // A part naming a registered server replaces the server found so far, so in "a.b",
            // where both a and b name servers, b wins. Parts that name no server leave the current
            // server as the fallback.
            foreach (string part in parts)
            {
                string tmp = provider.GetUnSafeObjectName(part);
                if (ServerManager.IsServerName(tmp))
                {
                    server = ServerManager.GetServer(tmp);
                }
                else if (server == null)
                {
                    server = currentServer;
                }
            }

            // When no database, user or object is resolved, the server (the current one unless a
            // part names another) and its default database are used.
            if (database == null && user == null && dbobject == null)
            {
                server = server ?? currentServer;
                database = server.DefaultDatabase;
            }

            return new ServerContext(server, database, user, dbobject);
        }
    }
}
