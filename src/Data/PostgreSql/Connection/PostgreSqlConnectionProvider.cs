using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Data.Common.Connection;
using System;
using System.Data.Common;
using Npgsql;

namespace DbStudio.Data.PostgreSql.Connection
{
    /// <summary>
    /// Builds Npgsql connection strings and tests connections for PostgreSQL servers.
    /// </summary>
    internal class PostgreSqlConnectionProvider : IConnectionProvider
    {
        /// <summary>
        /// 5432 is the standard PostgreSQL port.
        /// </summary>
        int DEFAULT_PORT = 5432;

        /// <summary>
        /// Modifies the given connection: a blank database name is replaced with postgres, so the
        /// connection string always names a database.
        /// </summary>
        public string GetConnectionString(ConnectionInfo connection)
        {
            if (string.IsNullOrWhiteSpace(connection.DatabaseName))
            {
                connection.DatabaseName = PostgreSqlStaticProvider.DEFAULT_DATABASE;
            }

            string connectionString;
            // The builder quotes values that hold a semicolon or an equals sign. With integrated
            // security the user name and password are left out of the string; the setting itself
            // is appended as text, so the connection still reads it only when it opens.
            if (connection.IntegratedSecurity)
            {
                connectionString = new NpgsqlConnectionStringBuilder { Host = connection.ServerName, Port = connection.Port,
                             Database = connection.DatabaseName }.ConnectionString + ";Integrated Security=true";
            }
            else
            {
                connectionString = new NpgsqlConnectionStringBuilder { Host = connection.ServerName, Port = connection.Port,
                            Username = connection.UserName, Password = connection.Password, Database = connection.DatabaseName }.ConnectionString;
            }

            return connectionString;
        }

        /// <summary>
        /// Reports failure through the message instead of throwing. The connection is opened and
        /// closed at once.
        /// </summary>
        public bool Check(ConnectionInfo connectionInfo, out string message)
        {
            try
            {
                // Uses connectionInfo.ConnectionString, not GetConnectionString, so that property
                // must already be set.
                using (NpgsqlConnection conn = new NpgsqlConnection(connectionInfo.ConnectionString))
                {
                    conn.Open();
                }

                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public int DefaultPort
        {
            get
            {
                return DEFAULT_PORT;
            }
        }
    }

}
