/*
 * Holds the settings for one database connection and raises ConnectionChanged when integrated
 * security, server name, port, user name or password is set. Setting SavePassword or DatabaseName
 * raises no event. On first use, DbProvider asks DbStudioMain.DbProviderFactory for the provider
 * of the stored engine and keeps it. The connection string, the default port used by DisplayName
 * and the connection check all go through that provider's ConnectionProvider. Equals compares
 * server, database, user, port, security mode and engine, but ignores the password and the save
 * flag.
 */
using System;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Connection;

namespace DbStudio.Data
{
    internal class ConnectionInfo
    {
        private Boolean _savePassword;
        private Boolean _integratedSecurity;
        private Int32 _port;
        private String _serverName;
        private String _databaseName;
        private String _userName;
        private String _password;
        private DbEngine _dbEngine;
        /// <summary>
        /// Null until DbProvider is first read, then reused for the life of this instance.
        /// </summary>
        private IDbEngineProvider _dbProvider;
        private IConnectionProvider _connectionProvider;

        internal delegate void ConnectionChangedEventHandler(Object sender, EventArgs e);
        internal event ConnectionChangedEventHandler ConnectionChanged;

        public ConnectionInfo(string serverName, int port, string databaseName, string userName, string password, Boolean integratedSecurity, bool savePassword, DbEngine dbEngine)
        {
            this._dbEngine = dbEngine;
            this._serverName = serverName;
            this._databaseName = databaseName;
            this._userName = userName;
            this._password = password;
            this._savePassword = savePassword;
            this._integratedSecurity = integratedSecurity;
            this._port = port;
        }   

        public String ConnectionString
        {
            // The string is rebuilt from the current field values on every read, so edits made
            // through the setters show up in the next read.
            get { return this.ConnectionProvider.GetConnectionString(this); }
        }

        public Boolean SavePassword
        {
            get { return this._savePassword; }
            set { this._savePassword = value; }
        }

        public Boolean IntegratedSecurity
        {
            get { return this._integratedSecurity; }
            set 
            {                 
                this._integratedSecurity = value;
                OnConnectionChanged(EventArgs.Empty);
            }
        }

        public String ServerName
        {
            get { return this._serverName; }
            set 
            { 
                this._serverName = value;
                OnConnectionChanged(EventArgs.Empty);
            }
        }
       
        public Int32 Port
        {
            get { return this._port; }
            set 
            {
                this._port = value;
                OnConnectionChanged(EventArgs.Empty);
            }
        }

        public String UserName
        {
            get { return this._userName; }
            set 
            { 
                this._userName = value;
                OnConnectionChanged(EventArgs.Empty);
            }
        }

        public String Password
        {
            // Only this assembly can read the password, while any caller may set it.
            internal get { return this._password; }
            set 
            {
                this._password = value;
                OnConnectionChanged(EventArgs.Empty);
            }
        }

        public String DatabaseName
        {
            get { return this._databaseName; }
            // Unlike the other connection setters, this one raises no ConnectionChanged.
            set { this._databaseName = value; }
        }

        /// <summary>
        /// There is no setter, so the engine is fixed at construction and the cached _dbProvider
        /// always matches it.
        /// </summary>
        public DbEngine DbEngine
        {
            get { return this._dbEngine; }
        }

        public String DisplayName
        {
            get
            {
                // With integrated security the user shown is the current Windows user name, not
                // the stored _userName.
                var userName = this._integratedSecurity ? Environment.UserName : this._userName;

                // For example, with DefaultPort 1433 and server "db01", port 1433 gives "db01
                // (sa)" and port 1434 gives "db01:1434 (sa)".
                if (this._port == this.ConnectionProvider.DefaultPort)
                {
                    return this._serverName + " (" + userName + ")";
                }
                else
                {
                    return string.Format("{0}:{1} ({2})", this._serverName, this._port, userName);
                }
            }
        }

        public Boolean CheckConnection(out String message)
        {
            return this.ConnectionProvider.Check(this, out message);
        }

        /// <summary>
        /// This is an overload and Object.Equals is not overridden, so hash-based collections still
        /// use reference equality. A null conn throws NullReferenceException on the first property
        /// read.
        /// </summary>
        public Boolean Equals(ConnectionInfo conn)
        {
            return
                string.Equals(conn.ServerName, this.ServerName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(conn.DatabaseName, this.DatabaseName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(conn.UserName, this.UserName, StringComparison.OrdinalIgnoreCase) &&

                conn.Port == this.Port &&
                conn.IntegratedSecurity == this.IntegratedSecurity &&
                conn.DbEngine == this.DbEngine;
        }

        protected virtual void OnConnectionChanged(EventArgs e)
        {
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            this.ConnectionChanged?.Invoke(this, e);
        }
        /// <summary>
        /// The copy is built through the constructor, so it has no ConnectionChanged subscribers
        /// and resolves its own provider on first use.
        /// </summary>
        public ConnectionInfo Clone()
        {
            return new ConnectionInfo(
                this._serverName, 
                this._port, this._databaseName, 
                this._userName, 
                this._password, 
                this._integratedSecurity, 
                this._savePassword, 
                this._dbEngine);
        }

        public IDbEngineProvider DbProvider
        {
            get
            {
                if (this._dbProvider == null)
                {
                    this._dbProvider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(this._dbEngine);
                }

                return this._dbProvider;
            }
        }

        /// <summary>
        /// Read through DbProvider on every access. For SqlServerProvider this yields a new
        /// connection provider object each time.
        /// </summary>
        public IConnectionProvider ConnectionProvider => this.DbProvider.ConnectionProvider;
    }
}
