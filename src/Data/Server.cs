/*
 * Represents one database server. It wraps a ConnectionInfo, loads the database list and server
 * version through the engine provider, and reports connection state through two events. Connect
 * raises ConnectionStatusChanging and then runs Initialize, which resolves host name and IP
 * address, loads databases and version, and sets IsConnected; that setter raises
 * ConnectionStatusChanged. Disconnect raises ConnectionStatusChanging, clears the list and the
 * text fields, and sets IsConnected to false. Initialize also runs from GetDatabases, so a refresh
 * marks the server connected and raises ConnectionStatusChanged even without Connect.
 */
using DbStudio.Core;
using DbStudio.Data.Common;
using System;
using System.Collections.Generic;

namespace DbStudio.Data
{
    internal class Server : ServerChild, IServer
    {
        private string _ipAddress;
        private string _version;
        private bool _isConnected;
        private List<IDatabase> _databases;
        private IDbEngineProvider _dbProvider;
        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanging;
        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// The base gets the configured server name and a null parent. Setting IsConnected to false
        /// raises ConnectionStatusChanged during construction, before any handler can be attached.
        /// </summary>
        public Server(ConnectionInfo connectionInfo) : base(connectionInfo.ServerName, null)
        {
            this.Connection = connectionInfo;
            this.IsConnected = false;
        }

        public ConnectionInfo Connection { get; set; }

        public String ConnectionString
        {
            get { return this.Connection.ConnectionString; }
        }

        public IDatabase DefaultDatabase
        {
            get
            {
                // Goes through GetDatabase, so the first read may load the list and mark the
                // server connected. It returns null when the configured database is not in the
                // list.
                return GetDatabase(Connection.DatabaseName);
            }
        }

        public override string FullName
        {
            get
            {
                // Example: Name "db01" with port 1434 and default 1433 gives "db01:1434". After
                // Disconnect, Name is empty, so the result is "" or ":1434".
                if (Connection.Port != Connection.ConnectionProvider.DefaultPort)
                {
                    return string.Format("{0}:{1}", this.Name, this.Connection.Port);
                }

                return string.Format("{0}", Name);
            }
        }

        public override string DisplayName => this.Connection.DisplayName;
        

        public string IPAddress
        {
            get
            {
                return this._ipAddress;
            }
        }

        public string Version
        {
            get
            {
                return this._version;
            }
        }
        
        public DbEngine DbEngine
        {
            get
            {
                return this.Connection.DbEngine;
            }
        }

        /// <summary>
        /// The copy gets a cloned ConnectionInfo, starts disconnected and is registered with
        /// ServerManager. It returns null when there is no Connection.
        /// </summary>
        public IServer Clone()
        {
            if (this.Connection != null)
            {
                Server server = new Server(this.Connection.Clone());

                ServerManager.AddServer(server);

                return server;
            }

            return null;
        }

        public Boolean SupportsDbFeature(DbFeature dbFeature)
        {
            return this.DbProvider.DbFeatureProvider.IsFeatureSupported(dbFeature);
        }

        /// <summary>
        /// Comparison ignores case; databases never loaded, as on a clone, are loaded first.
        /// </summary>
        public Boolean IsDatabase(String databaseName)
        { 
            return this.GetDatabase(databaseName) != null;
        }

        public IDatabase GetDatabase(String databaseName)
        {
            // Uses the cached list when there is one; only the first call loads it. A null
            // databaseName matches nothing, so null comes back.
            foreach (IDatabase item in this.GetDatabases(false))
            {
                if (item.Name.Equals(databaseName, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike Selectable's getters, the parameterless form here forces a reload.
        /// </summary>
        public IDatabase[] GetDatabases()
        {
            return this.GetDatabases(true);
        }

        public IDatabase[] GetDatabases(Boolean refresh)
        {
            if (refresh || _databases == null)
            {
                this.Initialize();
            }

            // If Initialize returned early because Connection is null, _databases is still null
            // and ToArray throws NullReferenceException.
            return this._databases.ToArray();
        }

        private void Initialize()
        {
            if (this.Connection == null)
            {
                return;
            }

            // ip address or hostname

            if (NetworkService.IsIPAddress(this.Connection.ServerName))
            {
                this._ipAddress = this.Connection.ServerName;

                this.Name = NetworkService.GetHostNameFromIPAddress(this._ipAddress);
            }
            else
            {
                this.Name = this.Connection.ServerName;

                this._ipAddress = NetworkService.GetIPAddressFromHostName(this.Name);
            }

            // If either metadata call throws, IsConnected is not set to true and the exception
            // goes on to the caller.
            this._databases = this.DbProvider.MetadataProvider.GetDatabases(this);

            this._version = this.DbProvider.MetadataProvider.GetServerVersion(this);

            // Setting the property raises ConnectionStatusChanged, after Connect raised
            // ConnectionStatusChanging.
            this.IsConnected = true;
        }

        public override String ToString()
        {
            return this.FullName;
        }

        /// <summary>
        /// Raises ConnectionStatusChanging before Initialize runs, so listeners see it even if
        /// initialization then throws; ConnectionStatusChanged follows once it is connected, or
        /// with IsConnected false before the failure is thrown on.
        /// </summary>
        public Boolean Connect()
        {
            // A server that is already connected is left alone and false is returned, so Changing
            // is raised only on a real transition.
            if (IsConnected == false)
            {
                this.OnConnectionStatusChanging(new ConnectionStatusChangedEventArgs
                {
                    IsConnected = true
                });

                try
                {
                    this.Initialize();
                }
                catch
                {
                    // Setting the property raises ConnectionStatusChanged with false before the
                    // exception is rethrown, which matches the Changing event already sent.
                    this.IsConnected = false;
                    throw;
                }

                return true;
            }

            return false;
        }

        public Boolean Disconnect()
        {
            if (this.IsConnected == true)
            {
                this.OnConnectionStatusChanging(
                    new ConnectionStatusChangedEventArgs
                    {
                        IsConnected = false
                    });

                // The list is cleared rather than set to null, so GetDatabases(false) then returns
                // an empty array without reloading, and GetDatabase finds nothing until a refresh.
                this._databases.Clear();
                this.Name = string.Empty;
                this._ipAddress = string.Empty;
                this._version = string.Empty;
                this.IsConnected = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The server is its own server, which makes it the root for anything that walks up through
        /// IServerChild.
        /// </summary>
        IServer IServerChild.Server
        {
            get
            {
                return this;
            }
        }

        public IDbEngineProvider DbProvider
        {
            get
            {
                if (this._dbProvider == null)
                {
                    // The factory is given this server object rather than just the engine, so the
                    // provider it builds can reach the server's connection string.
                    this._dbProvider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(this);
                }

                return this._dbProvider;
            }
        }

        public Boolean IsConnected
        {
            get
            {
                return this._isConnected;
            }
            set
            {
                this._isConnected = value;
                // Every assignment raises ConnectionStatusChanged, even when the value does not
                // change.
                OnConnectionStatusChanged(new ConnectionStatusChangedEventArgs { IsConnected = this._isConnected });
            }
        }

        protected virtual void OnConnectionStatusChanging(ConnectionStatusChangedEventArgs e)
        {
            ConnectionStatusChanging?.Invoke(this, e);
        }

        protected virtual void OnConnectionStatusChanged(ConnectionStatusChangedEventArgs e)
        {
            ConnectionStatusChanged?.Invoke(this, e);
        }
    }
}
