/*
 * Contract each data source adapter fulfils. Init opens a connection and sets a default table.
 * Queries then run against that table or a named one, optionally filtered, ordered or limited.
 * ValidateConnectionString checks a source independently of Init.
 */
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using System.Data;

namespace SOLRETOR.Common.DataReader
{
    internal interface IDataAccessAdapter
    {
        void Init(string connectionString);

        int GetRowCount();

        string TableName { get; set; }

        string GetVersionInfo();

        IDataReader ExecuteReader(string filter, string fields);

        IDataReader ExecuteReader(string tableName, string filter, string fields);

        /// <summary>
        /// The shown implementations treat -1 as no row limit.
        /// </summary>
        IDataReader ExecuteReader(string tableName, string filter, string fields, int maxRowsCount);

        IDataReader ExecuteReaderOrderBy(string filter, string fields, string order);

        IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order);

        IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order, int maxRowsCount);

        void Close();

        ConnectionStringValidationResult ValidateConnectionString(string connectionString);
    }
}
