/*
 * Builds SQL Server connection strings from a ConnectionInfo and tests connections by opening one.
 * If the database name is blank, GetConnectionString first writes the engine's default database
 * into the caller's ConnectionInfo, then chooses Windows integrated security or a user name and
 * password. Check returns whether opening succeeded and passes back the exception message on
 * failure.
 */
using System;
using System.Data.SqlClient;
using DbStudio.Data.Common.Connection;

namespace DbStudio.Data.SqlServer.Connection
{
    internal class SqlServerConnectionProvider : IConnectionProvider
    {
        public string GetConnectionString(ConnectionInfo connection)
        {
            // This changes the caller's object, so the default database name stays in the
            // ConnectionInfo after the call.
            if (string.IsNullOrWhiteSpace(connection.DatabaseName))
            {
                connection.DatabaseName = SqlServerStaticProvider.DEFAULT_DATABASE;
            }

            // The builder quotes each value, so a semicolon or equals sign in a name or password
            // stays part of that value.
            var builder = new SqlConnectionStringBuilder { DataSource = connection.ServerName };
            if (connection.IntegratedSecurity)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = connection.UserName;
                builder.Password = connection.Password;
            }
            builder.InitialCatalog = connection.DatabaseName;

            return builder.ConnectionString;
        }

        /// <summary>
        /// Opens with the string already stored in connectionInfo.ConnectionString, not with the
        /// output of GetConnectionString. The connection is disposed at once. Any exception, not
        /// just SQL errors, is reported through the message and a false result.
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

        /// <summary>
        /// 1433 is the standard TCP port for SQL Server.
        /// </summary>
        private int DEFAULT_PORT = 1433;

        #endregion
    }
}
