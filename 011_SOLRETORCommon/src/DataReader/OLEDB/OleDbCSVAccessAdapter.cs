/*
 * Reads a CSV file through the OLE DB text provider by opening the file's folder as the data
 * source and using the file name as the table. Init splits the path and opens the connection. The
 * reader methods assemble SELECT text from the table, column list, filter, order and row cap, and
 * run it on that shared connection. Validation works on the file directly: a readability check,
 * then a scan of the header line for column names that hold a dot.
 */
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace SOLRETOR.Common.DataReader.OLEDB
{
    //This class can open OLE DB connections built from csv connection strings.    
    internal class OleDbCSVAccessAdapter : IDataAccessAdapter
    {
        private OleDbConnection _connection;
        private string _tableName;
        /// <summary>
        /// Column names containing this are rejected by ValidateConnectionString.
        /// </summary>
        private static readonly string FORBIDDEN_COLUMN_NAME_CHAR = ".";

        /// <summary>
        /// The provider name is read once from the application settings, when the type is first
        /// used, and is inserted verbatim into every connection string.
        /// </summary>
        private static readonly string providerForOleDbConnection = ConfigurationManager.AppSettings["ProviderForOleDbConnection"];

        /// <summary>
        /// Relative paths resolve against the process working directory. For example,
        /// C:\data\sales.csv gives table name sales.csv and data source C:\data; HDR=Yes makes the
        /// first line supply the column names.
        /// </summary>
        public void Init(string connectionString)
        {
            _tableName = Path.GetFileName(Path.GetFullPath(connectionString));
            string folderPath = Path.GetDirectoryName(Path.GetFullPath(connectionString));

            string connString = "Provider = " + providerForOleDbConnection + "; Data Source= " + folderPath + "; Extended Properties = 'text; HDR = Yes; FMT = CSVDelimited'";

            _connection = new OleDbConnection(connString);
            _connection.Open();
        }

        public string GetVersionInfo()
        {
            if (_connection != null)
            {
                return _connection.Provider + " " + _connection.ServerVersion;
            }

            return string.Empty;
        }

        public ConnectionStringValidationResult ValidateConnectionString(string connectionString)
        {
            if (!FileConnectionHelper.CanOpenConnection(connectionString))
            {
                return new ConnectionStringValidationResult(false, "Cannot read file: " + connectionString, ConnectionStringValidationResult.MessageType.Long, connectionString);
            }

            // The first line is split on commas, so a header of id,price.usd,name flags price.usd.
            List<string> columnsContainForbiddenChar = GetColumnNames(connectionString).FindAll(str => str.Contains(FORBIDDEN_COLUMN_NAME_CHAR));

            if (columnsContainForbiddenChar.Count > 0)
            {
                return new ConnectionStringValidationResult(false, string.Format("Column(s) contains forbidden char('.'): {0}. Connection string: {1}", string.Join(",", columnsContainForbiddenChar.ToArray()), connectionString), ConnectionStringValidationResult.MessageType.Long, connectionString);
            }

            return new ConnectionStringValidationResult(true, string.Empty, ConnectionStringValidationResult.MessageType.Short, connectionString);
        }

        public IDataReader ExecuteReader(string filter, string fields)
        {
            return ExecuteReader(_tableName, filter, fields);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields)
        {
            return ExecuteReader(tableName, filter, fields, -1);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields, int maxRowsCount)
        {
            string sqlCommand = string.Empty;

            // -1 means no row cap. With maxRowsCount 10 the first format gives SELECT TOP 10 {0}
            // FROM [sales.csv]; the doubled braces survive as a placeholder that the column list
            // fills next.
            if (maxRowsCount == -1)
            {
                sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            }
            else
            {
                sqlCommand = String.Format(@"SELECT TOP {0} {{0}} FROM [" + tableName + "]", maxRowsCount);
            }

            // A null or empty column list selects every column with *.
            if (fields != null && fields.Length > 0)
            {
                sqlCommand = String.Format(sqlCommand, fields);
            }
            else
            {
                sqlCommand = String.Format(sqlCommand, "*");
            }

            // The filter is raw SQL text appended after WHERE and closed with a semicolon.
            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter + ";";
            }

            OleDbCommand command = new OleDbCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }

        public IDataReader ExecuteReaderOrderBy(string filter, string fields, string order)
        {
            return ExecuteReaderOrderBy(_tableName, filter, fields, order);
        }

        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order)
        {
            return ExecuteReaderOrderBy(tableName, filter, fields, order, -1);
        }

        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order, int maxRowsCount)
        {
            string sqlCommand = string.Empty;

            if (maxRowsCount == -1)
            {
                sqlCommand = @"SELECT {0} FROM [" + tableName + "]";
            }
            else
            {
                sqlCommand = String.Format(@"SELECT TOP {0} {{0}} FROM [" + tableName + "]", maxRowsCount);
            }

            if (fields != null && fields.Length > 0)
            {
                sqlCommand = String.Format(sqlCommand, fields);
            }
            else
            {
                sqlCommand = String.Format(sqlCommand, "*");
            }

            // ORDER BY is added whether or not there is a filter, so order must name at least one
            // column.
            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter + " ORDER BY " + order + ";";
            }
            else
            {
                sqlCommand = sqlCommand + " ORDER BY " + order + ";";
            } 

            OleDbCommand command = new OleDbCommand(sqlCommand, _connection);

            return command.ExecuteReader();
        }

        public int GetRowCount()
        {
            OleDbCommand command = new OleDbCommand("SELECT COUNT(*) AS ROWCOUNT FROM [" + _tableName + "]", _connection);

            // Unboxing straight to int succeeds only when the provider returns a 32-bit integer
            // for COUNT(*).
            return (int)command.ExecuteScalar();
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// Keeps the connection object; Close on an already closed OleDbConnection does nothing.
        /// </summary>
        public void Close()
        {
            if (_connection != null)
            {
                _connection.Close();
            }
        }        

        /// <summary>
        /// Opens the file itself rather than using the OLE DB connection, so validation needs no
        /// prior Init. Names keep any quotes or spaces that surround them in the header.
        /// </summary>
        private static List<string> GetColumnNames(string filePath)
        {
            // it's OK to read only the first line, this method will be executed on files only
            using (StreamReader sr = new StreamReader(filePath))
            {
                return sr.ReadLine().Split(',').ToList();
            }
        }
    }
}
