/*
 * Runs SQL against PostgreSQL through Npgsql, using the configured command timeout. Each call
 * opens a new connection from the stored connection string. Only the table and data-set calls
 * subscribe to the connection's notification and notice events. Those events pass through
 * OnConnectionMessage to the ConnectionMessage event while the query runs, so subscribers see
 * server messages for those two kinds of call only.
 */
using System;
using Npgsql;
using System.Data;
using DbStudio.Core;
using DbStudio.Data.Common;

namespace DbStudio.Data.PostgreSql
{
    class PostgreSqlDataProvider : IDataProvider
    {
        /// <summary>
        /// Used unchanged for every connection this class opens; nothing else is kept between
        /// calls.
        /// </summary>
        private string _connectionString;

        #region IDataProvider Members

        /// <see cref="DbStudio.Data.Common.IDataProvider.ConnectionMessage"/>
        public event EventHandler<DbStudio.Data.Common.ConnectionMessageEventArgs> ConnectionMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="PostgreSqlDataProvider"/> class.
        /// </summary>
        /// <param name="connectionString">Indicates the connection string.</param>
        public PostgreSqlDataProvider(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <see cref="DbStudio.Data.Common.IDataProvider.ExecuteDataTable(string)"/>
        public DataTable ExecuteDataTable(string queryText)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
            {
                // Attached before Open, so notices sent while the query runs are forwarded to
                // ConnectionMessage.
                connection.Notification += new NotificationEventHandler(PgConnection_Notification);
                connection.Notice += new NoticeEventHandler(PgConnection_Notice);

                connection.Open();
                
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(new NpgsqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout });
                DataTable dt = new DataTable();
                // The filled DataTable holds its rows in memory, so it stays usable after the
                // using block disposes the connection on return.
                adapter.Fill(dt);
                return dt;
            }
        }

        /// <see cref="DbStudio.Data.Common.IDataProvider.ExecuteDataSet(string, DataSet)"/>
        public void ExecuteDataSet(string queryText, DataSet dataSet)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
            {
                connection.Notification += new NotificationEventHandler(PgConnection_Notification);
                connection.Notice += new NoticeEventHandler(PgConnection_Notice);

                connection.Open();
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(new NpgsqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout });
                // Fills the caller's DataSet. A batch that yields several result sets adds one
                // table per result set, using the adapter's default table naming.
                adapter.Fill(dataSet);
            }
        }

        /// <see cref="DbStudio.Data.Common.IDataProvider.ExecuteReader(string)"/>
        public IDataReader ExecuteReader(string queryText)
        {
            // Once the reader is returned, the connection closes only when the caller disposes the
            // reader, so callers must wrap it in using; if the query fails, it is disposed here. No
            // notice handlers are attached on this path.
            NpgsqlConnection connection = new NpgsqlConnection(_connectionString);
            try
            {
                connection.Open();

                NpgsqlCommand command = new NpgsqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <see cref="DbStudio.Data.Common.IDataProvider.ExecuteScalar{T}(string)"/>
        public T ExecuteScalar<T>(string queryText)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
            {
                connection.Open();
                NpgsqlCommand command = new NpgsqlCommand(queryText, connection) { CommandTimeout = ConnectionOptions.CommandTimeout };
                // This is an unboxing cast, so the first column of the first row must already be
                // of type T. For example, a bigint COUNT arrives as long, so T must be long, not
                // int. With no rows the result is null, and a SQL NULL arrives as DBNull; neither
                // casts to a value type.
                return (T)command.ExecuteScalar();
            }
        }

        #endregion

        /// <summary>
        /// Initializes a <see cref="DbStudio.Data.Common.ConnectionMessageEventArgs"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DbStudio.Data.Common.ConnectionMessageEventArgs"/> that contains the event data.</param>
        protected virtual void OnConnectionMessage(ConnectionMessageEventArgs e)
        {
            // With no subscribers the message is dropped.
            if (ConnectionMessage != null)
                ConnectionMessage(this, e);
        }


        private void PgConnection_Notification(object sender, NpgsqlNotificationEventArgs e)
        {
            // Raised for a NOTIFY on a channel this connection listens on; only the payload text
            // is forwarded, not the channel name.
            OnConnectionMessage(new ConnectionMessageEventArgs(e.AdditionalInformation));
        }

        private void PgConnection_Notice(object sender, NpgsqlNoticeEventArgs e)
        {
            // Raised for server notices; only the message text is forwarded, without severity or
            // code.
            OnConnectionMessage(new ConnectionMessageEventArgs(e.Notice.MessageText));
        }

    }
}
