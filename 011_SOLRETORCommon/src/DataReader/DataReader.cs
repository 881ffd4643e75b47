/*
 * Wraps one data-access adapter chosen by connection type and forwards every query, row count,
 * table name and version call to it. Init must run first: it builds the adapter, records the
 * connection string and opens the adapter's connection, and the query members use the adapter
 * without a null check. ValidateConnectionString instead builds a throwaway adapter and never
 * touches the stored one, so it works on a reader that was never initialised. Dispose closes the
 * stored adapter's connection.
 */
using SOLRETOR.Common.DataReader.OLEDB;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System;
using System.Data;
using System.IO;

namespace SOLRETOR.Common.DataReader
{
    public class DataReader : IDisposable
    {
        /// <summary>
        /// Null until Init succeeds; Dispose and GetVersionInfo test for that state and then do
        /// nothing.
        /// </summary>
        private IDataAccessAdapter _adapter = null;

        public string ConnectionString { get; private set; }

        /// <summary>
        /// If the connection type is unsupported, the factory throws before any assignment, so both
        /// the adapter and ConnectionString keep their earlier values.
        /// </summary>
        public void Init(ConnectionParams connectionParams)
        {
            _adapter = CreateDataAdapter(connectionParams);
            ConnectionString = connectionParams.ConnectionString;
            _adapter.Init(connectionParams.ConnectionString);
        }

        /// <summary>
        /// Maps OLEDB to the generic OLE DB adapter and CSV to the CSV adapter; any other type
        /// raises InvalidDataException. The adapter is returned unopened.
        /// </summary>
        private IDataAccessAdapter CreateDataAdapter(ConnectionParams connectionParams)
        {
            IDataAccessAdapter adapter = null;

            if (connectionParams.ConnectionType == DBConnectionType.OLEDB)
            {
                adapter = new OleDbGenericAccessAdapter();
            }
            else if (connectionParams.ConnectionType == DBConnectionType.CSV)
            {
                adapter = new OleDbCSVAccessAdapter();
            }
            else
            {
                throw new InvalidDataException("Given sourceType not found");
            }

            return adapter;
        }

        public ConnectionStringValidationResult ValidateConnectionString(ConnectionParams connectionParams)
        {
            return CreateDataAdapter(connectionParams).ValidateConnectionString(connectionParams.ConnectionString);
        }

        public IDataReader ExecuteReader(string filter, string fields)
        {
            return _adapter.ExecuteReader(filter, fields);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields)
        {
            return _adapter.ExecuteReader(tableName, filter, fields);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields, int maxRowsCount)
        {
            return _adapter.ExecuteReader(tableName, filter, fields, maxRowsCount);
        }

        public IDataReader ExecuteReaderOrderBy(string filter, string fields, string order)
        {
            return _adapter.ExecuteReaderOrderBy(filter, fields, order);
        }

        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order)
        {
            return _adapter.ExecuteReaderOrderBy(tableName, filter, fields, order);
        }

        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order, int maxRowsCount)
        {
            return _adapter.ExecuteReaderOrderBy(tableName, filter, fields, order, maxRowsCount);
        }

        public int GetRowCount()
        {
            return _adapter.GetRowCount();
        }

        public string TableName
        {
            get { return _adapter.TableName; }
            set { _adapter.TableName = value; }
        }

        /// <summary>
        /// Closes the connection but keeps the adapter reference; a reader never initialised is
        /// left untouched.
        /// </summary>
        public void Dispose()
        {
            if (_adapter != null)
            {
                _adapter.Close();
            }
        }

        public string GetVersionInfo()
        {
            if (_adapter != null)
            {
                return _adapter.GetVersionInfo();
            }

            return String.Empty;
        }
    }
}
