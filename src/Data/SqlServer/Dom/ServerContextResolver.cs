using System;
using DbStudio.Data.Common;

namespace DbStudio.Data.SqlServer.Dom
{
	internal static class ServerContextResolver
		{
			/// <summary>
			/// Returns null for a null or empty input. Each dotted part is checked for a server
			/// name; the last part decides, and any non-server part resets the server to
			/// currentServer.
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

				var LP = DbStudioMain.DbProviderFactory.GetDbEngineProvider(currentServer).LanguageProvider;
				foreach (string s in splits)
				{
					var unsafedName = LP.GetUnSafeObjectName(s);
					if (ServerManager.IsServerName(unsafedName))
					{
						server = ServerManager.GetServer(unsafedName);
					}
					else
					{
						server = currentServer;
					}
				}

				// Only true if the loop set nothing, falling back to the current server and its
				// default database.
				if (server == null && database == null && user == null && dbObject == null)
				{
					server = currentServer;
					database = currentServer.DefaultDatabase;
				}
				return new ServerContext(server, database, user, dbObject);
			}
		}
}
