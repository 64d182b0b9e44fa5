using System;
using DbStudio.Data.Common;

namespace DbStudio.Data.SqlServer.Dom
{
	internal static class ServerContextResolver
		{
			/// <summary>
			/// Returns null for a null or empty input. Each dotted part is checked for a server
			/// name; a part naming a server sets it, and a name without one keeps currentServer.
			/// </summary>
			internal static ServerContext Resolve(string input, IServer currentServer)
			{
				if (input == null || input.Length == 0)
				{
					return null;
				}

				string[] splits = input.Split(".".ToCharArray());

				IServer server = null;
				IDatabase database = null;
				User user = null;
				SchemaChild dbObject = null;

				var languageProvider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(currentServer).LanguageProvider;
				foreach (string s in splits)
				{
					var unsafeName = languageProvider.GetUnSafeObjectName(s);
					if (ServerManager.IsServerName(unsafeName))
					{
						server = ServerManager.GetServer(unsafeName);
					}
					else if (server == null)
					{
						server = currentServer;
					}
				}

				// With no database, user or object resolved, the context takes the server's default
				// database.
				if (database == null && user == null && dbObject == null)
				{
					server = server ?? currentServer;
					database = server.DefaultDatabase;
				}
				return new ServerContext(server, database, user, dbObject);
			}
		}
}
