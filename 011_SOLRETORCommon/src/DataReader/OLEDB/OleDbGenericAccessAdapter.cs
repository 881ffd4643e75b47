/*
 * Reads from any OLE DB source whose connection string carries a Source Table key naming the
 * default table. Init extracts that key and opens a connection that all later queries share. Those
 * queries build SELECT text with an optional column list, TOP cap, WHERE filter and ORDER BY.
 * Validation opens a separate short-lived connection, reads the whole table once and rejects the
 * source if any column name contains a dot. GetRowCount copes with providers that return the count
 * as decimal or as int.
 */
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace SOLRETOR.Common.DataReader.OLEDB
{
    //This class can open OLE DB connections built from generic OLE DB connection strings.    
    internal class OleDbGenericAccessAdapter : IDataAccessAdapter
    {
        private static readonly string FORBIDDEN_COLUMN_NAME_CHAR = ".";
        /// <summary>
        /// GetTableName looks this key up in the connection string; its value becomes the default
        /// table.
        /// </summary>
        private static readonly string SOURCE_TABLE_CONNECTION_STRING_KEY = "Source Table";

        private OleDbConnection _connection;
        private string _tableName;

        /// <summary>
        /// The table name is parsed first, so a string without the Source Table key throws before
        /// any connection is created.
        /// </summary>
        public void Init(string connectionString)
        {
            //OLEDB connection
            _tableName = GetTableName(connectionString);
            _connection = new OleDbConnection(connectionString);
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

        /// <summary>
        /// Parses the string with OleDbConnectionStringBuilder, which throws on malformed key/value
        /// syntax; a missing key raises a plain Exception naming the key.
        /// </summary>
        private string GetTableName(string connectionString)
        {
            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder { ConnectionString = connectionString };

            if(!connectionStringBuilder.ContainsKey(SOURCE_TABLE_CONNECTION_STRING_KEY))
            {
                throw new Exception("A \"" + SOURCE_TABLE_CONNECTION_STRING_KEY + "\" key is not specified in the Connection String, please specify.");
            }

            return connectionStringBuilder[SOURCE_TABLE_CONNECTION_STRING_KEY] as string;
        }

        /// <summary>
        /// Uses its own connection, so it runs without Init and leaves the adapter's connection
        /// alone. Every exception, including a missing Source Table key or a failed open, becomes a
        /// failed result carrying the exception message.
        /// </summary>
        public ConnectionStringValidationResult ValidateConnectionString(string connectionString)
        {
            OleDbConnection connection = null;
            OleDbCommand command = null;
            OleDbDataReader reader = null;

            try
            {
                string tablename = GetTableName(connectionString);

                connection = new OleDbConnection(connectionString);
                connection.Open();

                // The table name is inserted as given, without brackets, so any quoting it needs
                // must already be part of the Source Table value.
                command = new OleDbCommand("SELECT * FROM " + tablename, connection);

                reader = command.ExecuteReader();
                int fieldCount = reader.FieldCount;
                bool columnNameContainsInvalidCharacter = false;
                string filedName = string.Empty;

                // Stops at the first offending column, so the message names only that one: with
                // columns Id, Price.Net and Tax.Rate it reports Price.Net.
                for (int i = 0; i < fieldCount; i++)
                {
                    filedName = reader.GetName(i);

                    if (filedName.Contains(FORBIDDEN_COLUMN_NAME_CHAR))
                    {
                        columnNameContainsInvalidCharacter = true;
                        break;
                    }
                }

                connection.Close();

                if (columnNameContainsInvalidCharacter)
                {
                    return new ConnectionStringValidationResult(false, string.Format("Column contains forbidden char('.'): {0}. Connection string: {1}", filedName, connectionString), ConnectionStringValidationResult.MessageType.Long, connectionString);
                }

                return new ConnectionStringValidationResult(true, string.Empty, ConnectionStringValidationResult.MessageType.Short, connectionString);
            }
            catch(Exception ex)
            {
                return new ConnectionStringValidationResult(false, ex.Message, ConnectionStringValidationResult.MessageType.Long, connectionString);
            }
            finally
            {
                // Runs on every path and closes the connection when an exception escaped after
                // Open.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }
        }

        public IDataReader ExecuteReader(string filter, string fields)
        {
            return ExecuteReader(_tableName, filter, fields);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields)
        {
            return ExecuteReader(tableName, filter, fields, -1);
        }

        public IDataReader ExecuteReader(string tableName, string filter, string fields, int maxRows)
        {
            string sqlCommand = string.Empty;

            // -1 means no cap. Here the cap is formatted before the table name is appended:
            // maxRows 5 and table Orders give SELECT TOP 5 {0} FROM Orders, and then the column
            // list or * replaces {0}.
            if (maxRows == -1)
            {
                sqlCommand = @"SELECT {0} FROM " + tableName;
            }
            else
            {
                sqlCommand = String.Format(@"SELECT TOP {0} {{0}} FROM ", maxRows) + tableName;
            }

            if (fields != null && fields.Length > 0)
            {
                sqlCommand = string.Format(sqlCommand, fields);
            }
            else
            {
                sqlCommand = string.Format(sqlCommand, "*");
            }

            // Unlike in the CSV adapter, no semicolon follows the filter.
            if (filter != null && filter.Length > 0)
            {
                sqlCommand = sqlCommand + " WHERE " + filter;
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

        public IDataReader ExecuteReaderOrderBy(string tableName, string filter, string fields, string order, int maxRows)
        {
            string sqlCommand = string.Empty;

            if (maxRows == -1)
            {
                sqlCommand = @"SELECT {0} FROM " + tableName;
            }
            else
            {
                sqlCommand = String.Format(@"SELECT TOP {0} {{0}} FROM ", maxRows) + tableName;
            }

            if (fields != null && fields.Length > 0)
            {
                sqlCommand = string.Format(sqlCommand, fields);
            }
            else
            {
                sqlCommand = string.Format(sqlCommand, "*");
            }

            // ORDER BY is appended in both branches, so order must be non-empty.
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
            OleDbCommand command = new OleDbCommand("SELECT COUNT(*) FROM " + _tableName, _connection);

            // ExecuteScalar returns a boxed value, and unboxing must name its exact type; that is
            // why decimal gets its own branch.
            object result = command.ExecuteScalar();
            int count;

            //ACSESS returns decimal
            if (result is Decimal)
            {
                // Unboxes to decimal and then converts to int, so a count that arrives as 42m
                // becomes 42.
                count = (int)(decimal)result;
            }
            else
            {
                //Excel returns int
                count = (int)result;
            }

            return count;
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// Closes only the connection opened by Init; ValidateConnectionString closes its own
        /// connections itself.
        /// </summary>
        public void Close()
        {
            if (_connection != null)
            {
                _connection.Close();
            }
        }
    }
}
