using System;
using System.Data.SqlClient;
using DbStudio.Data.Common.Connection;

namespace DbStudio.Data.SqlServer.Connection
{
    internal class SqlServerConnectionProvider : IConnectionProvider
    {
        public string GetConnectionString(ConnectionInfo connection)
        {
            var connectionString = string.Empty;

            // An empty or whitespace database name is replaced with master, and the passed object
            // is changed as well.
            if (string.IsNullOrWhiteSpace(connection.DatabaseName))
            {
                connection.DatabaseName = "master";
            }

            if (connection.IntegratedSecurity)
            {
                connectionString = string.Format(
                    "Data Source={0};Integrated Security=true;Database={1}",
                    connection.ServerName, connection.DatabaseName);
            }
            else
            {
                connectionString = string.Format(
                    "Data Source={0};User ID={1};Password={2};Database={3}",
                    connection.ServerName, connection.UserName, connection.Password, connection.DatabaseName);
            }

            return connectionString;
        }

        /// <summary>
        /// Opens and disposes a connection only to test reachability. Any exception becomes a false
        /// result carrying the exception message.
        /// </summary>
        public bool Check(ConnectionInfo connectionInfo, out string message)
		{
            try
            {
                using (var connection = new SqlConnection(connectionInfo.ConnectionString))
                {
                    connection.Open();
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
            get { return DEFAULT_PORT; }
        }

        #region private members

        private int DEFAULT_PORT = 1433;

        #endregion
    }
}
