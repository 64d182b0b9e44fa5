/*
 * Runs query text and returns a reader, a table, a typed scalar, or fills a DataSet the caller
 * supplies; ConnectionMessage reports messages from the connection.
 */
using System;
using System.Data;
namespace DbStudio.Data.Common
{
    internal interface IDataProvider
    {
        IDataReader ExecuteReader(string queryText);

        DataTable ExecuteDataTable(string queryText);

        void ExecuteDataSet(string queryText, DataSet dataSet);

        T ExecuteScalar<T>(string queryText);

        event EventHandler<ConnectionMessageEventArgs> ConnectionMessage;
    }
}
