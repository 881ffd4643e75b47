/*
 * Reads delimited text files through the ODBC text driver, with the folder fixed to the process
 * working directory when Init runs. Init uses its connection string unchanged as the table name,
 * so that string is expected to be a file name inside that directory. Queries select every column
 * from that table or a given one, with an optional raw WHERE filter and ORDER BY clause, and run
 * on the single connection opened by Init. Validation only checks that the file can be opened.
 */
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using System.Data;
using System.Data.Odbc;
using System.IO;

namespace SOLRETOR.Common.DataReader.TextDriver
{
    // ATTENTION: this is only stub checking code
    internal class TextDriverAccessAdapter : IDataAccessAdapter
    {
        private OdbcConnection _connection;
        private string _tableName;

        public void Init(string connectionString)
        {
            _tableName = connectionString;

            // Dbq is captured from the current directory when Init runs, so changing the working
            // directory later does not move the data source. Extensions lists the file types the
            // driver treats as tables.
            _connection = new OdbcConnection(
                  @"Driver={Microsoft Text Driver (*.txt; *.csv)}; Dbq="
                + System.IO.Directory.GetCurrentDirectory().Trim()
                + "; Extensions=asc,csv,tab,txt; Persist Security Info=False; Extended Properties='text;HDR=Yes;FMT=Delimited';"
                );
            _connection.Open();
        }

        /// <summary>
        /// Reports the ODBC driver name, not an OLE DB provider, followed by the server version.
        /// </summary>
        public string GetVersionInfo()
        {
            if (_connection != null)
            {
                return _connection.Driver + " " + _connection.ServerVersion;
            }

            return string.Empty;
        }

        /// <summary>
        /// Makes no check on column names, unlike the OLE DB CSV adapter.
        /// </summary>
        public ConnectionStringValidationResult ValidateConnectionString(string connectionString)
        {
            if (!FileConnectionHelper.CanOpenConnection(connectionString))
            {
                return new ConnectionStringValidationResult(false, "Cannot read file: " + connectionString, ConnectionStringValidationResult.MessageType.Long, connectionString);
            }

            return new ConnectionStringValidationResult(true, string.Empty, ConnectionStringValidationResult.MessageType.Short, connectionString);
        }

        public IDataReader ExecuteReader(string filter, string fields)
        {
            return ExecuteReader(_tableName, filter, fields);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields)
        {
            // The placeholder is filled with * straight away, so the statement always selects all
            // columns, e.g. SELECT * FROM [data.csv] WHERE Qty > 0.
            string sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            sqlCommand = string.Format(sqlCommand, "*");

            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter;
            }

            OdbcCommand command = new OdbcCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }

        /// <summary>
        /// No TOP clause is built here; the statement matches the one from the three-argument
        /// overload.
        /// </summary>
        public IDataReader ExecuteReader(string tableName, string filter, string fields, int count)
        {
            string sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            sqlCommand = string.Format(sqlCommand, "*");

            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter;
            }

            OdbcCommand command = new OdbcCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }


        public IDataReader ExecuteReaderOrderBy(string filter, string fields, string order)
        {
            return ExecuteReaderOrderBy(_tableName, filter, fields, order);
        }

        /// <summary>
        /// ORDER BY follows the optional filter in both branches, so order must name at least one
        /// column.
        /// </summary>
        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order)
        {
            string sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            sqlCommand = string.Format(sqlCommand, "*");

            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter + " ORDER BY " + order + ";";
            }
            else
            {
                sqlCommand = sqlCommand + " ORDER BY " + order + ";";
            }

            OdbcCommand command = new OdbcCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }

        /// <summary>
        /// Produces the same ORDER BY statement as the four-argument overload, with no TOP clause.
        /// </summary>
        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order, int count)
        {
            string sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            sqlCommand = string.Format(sqlCommand, "*");

            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter + " ORDER BY " + order + ";";
            }
            else
            {
                sqlCommand = sqlCommand + " ORDER BY " + order + ";";
            }

            OdbcCommand command = new OdbcCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }

        public int GetRowCount()
        {
            // The bracketed table name lets file names with dots or spaces, such as my data.csv,
            // act as table names.
            OdbcCommand command = new OdbcCommand("SELECT COUNT(*) AS ROWCOUNT FROM [" + _tableName + "]", _connection);

            return (int)command.ExecuteScalar();
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public void Close()
        {
            if (_connection != null)
            {
                _connection.Close();
            }
        }
    }
}
