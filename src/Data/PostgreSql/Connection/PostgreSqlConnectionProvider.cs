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
                connection.DatabaseName = "postgres";
            }

            string connectionString;
            // With integrated security the user name and password are left out of the string.
            if (connection.IntegratedSecurity)
            {
                connectionString = string.Format("Host={0};Port={1};Integrated Security=true;Database={2}",
                             connection.ServerName, connection.Port, connection.DatabaseName);
            }
            else
            {
                connectionString = string.Format("Host={0};Port={1};User ID={2};Password={3};Database={4}",
                            connection.ServerName, connection.Port, connection.UserName, connection.Password, connection.DatabaseName);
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
