/*
 * Models a connectable database server. It holds connection details and the connection string, the
 * engine and its provider bundle, the version, and its databases including a default one. It has
 * Connect and Disconnect, connection status events, and Clone for a separate instance.
 */
using System;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using DbStudio.Data.Common.Connection;
using DbStudio.TextEditor;
using DbStudio.Data.CodeCompletion;
using DbStudio.Data.Common.Dom;

namespace DbStudio.Data
{
    internal interface IServer : IServerChild
    {
        event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanging;

        event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        string ConnectionString { get; }

        ConnectionInfo Connection { get; set; }

        DbEngine DbEngine { get; }

        IServer Clone();

        string Version { get; }

        IDatabase[] GetDatabases();

        IDatabase[] GetDatabases(bool refresh);

        IDatabase GetDatabase(string databaseName);

        IDatabase DefaultDatabase { get; }

        IDbEngineProvider DbProvider { get; }

        bool Connect();

        bool Disconnect();

        /// <summary>
        /// IsConnected has a setter, so it can change without going through Connect or Disconnect.
        /// </summary>
        bool IsConnected { get; set; }
    }
}
