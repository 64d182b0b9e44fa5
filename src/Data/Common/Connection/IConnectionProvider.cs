/*
 * Builds a connection string from a ConnectionInfo, exposes a default port, and checks a
 * connection, reporting a message through an out parameter.
 */
namespace DbStudio.Data.Common.Connection
{
    internal interface IConnectionProvider
    {
        string GetConnectionString(ConnectionInfo connection);

        int DefaultPort { get; }

        bool Check(ConnectionInfo connection, out string message);
    }
}
