/*
 * Keeps the process-wide list of registered servers. Adding or removing a server raises
 * ServerChanged so listeners can refresh. Lookups by name ignore case and return the first match,
 * and readers get array copies rather than the list.
 */
using DbStudio.Core;
using System.Collections.Generic;
using System.Linq;

namespace DbStudio.Data.Common
{

    internal static class ServerManager
    {
        private static List<IServer> _servers;

        static ServerManager()
        {
            _servers = new List<IServer>();       
        }

        internal static event ServerChangedHandler ServerChanged;

        private static void OnServerChanged()
        {
            ServerChanged?.Invoke();
        }

        internal static IServer[] Servers
        {
            // A new array on each read, so callers can't change the registry through it.
            get { return _servers.ToArray(); }
        }

        internal static IServer[] GetServers(DbEngine dbEngine)
        {
            return _servers.Where(s => s.DbEngine == dbEngine).ToArray();
        }

        /// <summary>
        /// Nothing checks for duplicates: a server with a name already listed can be added, and
        /// GetServer then returns the earlier one.
        /// </summary>
        internal static void AddServer(IServer server)
        {
            _servers.Add(server);
            OnServerChanged();
        }

        /// <summary>
        /// Raises ServerChanged only when the server was present; List.Remove drops just the first
        /// occurrence.
        /// </summary>
        internal static void RemoveServer(IServer server)
        {
            if (_servers.Contains(server))
            {
                _servers.Remove(server);
                OnServerChanged();
            }
        }

        internal static bool IsServerName(string name)
        {
            foreach (IServer server in _servers)
            {
                if (server.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        internal static IServer GetServer(string name)
        {
            foreach(IServer server in _servers)
            {
                if(server.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return server;
                }
            }

            return null;
        }
    }
}
