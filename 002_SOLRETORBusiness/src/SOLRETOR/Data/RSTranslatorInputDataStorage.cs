using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Linq;
using System.ComponentModel;

using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.DataReader;



namespace SOLRETOR.Data
{
    /// <summary>
    /// Represents straight data storage class which may be filled from different sources, like database, excel file etc
    /// </summary>
    public class RSTranslatorInputDataStorage
    {
        #region Fields

        /// <summary>
        /// Used as rowsLimit to tell the data reader not to cap the number of rows.
        /// </summary>
        public const int NO_ROWS_LIMIT = -1;

        public const string TABLE_NAME_POSITIONS = "Positions";

        private DataSet dataSet;

        private DataSet cachedDistinctValues;

        #endregion

        #region Properties

        public string ActiveTableName
        {
            get;
            set;
        }
        #endregion
        
        #region Constructors

        public RSTranslatorInputDataStorage()
        {
            dataSet = new DataSet();
            cachedDistinctValues = new DataSet();

            ActiveTableName = TABLE_NAME_POSITIONS;
        }
        #endregion


        /// <summary>
        /// Returns true when every non-empty value in the first rowNumberToInstpect rows converts
        /// to typeName, so an empty table or a zero row count always passes.
        /// </summary>
        public bool CheckColumnContentType(string typeName, string columnName, int rowNumberToInstpect)
        {
            CheckIfActiveTableDefined();

            if (GetColumnNames().Contains(columnName) == false)
            {
                throw new ArgumentException("Wrong columnName argument");
            }


            // typeName is resolved inside the System namespace, so "Int32" works but "int" or a
            // full name such as "System.Int32" does not.
            Type type = Type.GetType("System." + typeName);
            if (type == null) throw new ArgumentException("Wrong typeName argument");

            DataRowCollection dataRows = dataSet.Tables[ActiveTableName].Rows;
            int i = 0;
            int maxRowsToInspect = Math.Min(dataRows.Count, rowNumberToInstpect);

            for (i = 0; i < maxRowsToInspect; i++)
            {
                string value = dataRows[i][columnName].ToString();

                if (string.IsNullOrEmpty(value) == false)
                {
                    if (TypeDescriptor.GetConverter(type).IsValid(value) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        #region Methods

        // Retrieves distinct rows from the table with specified columns.
        public DataTable GetContentOfDistinctTable(string tableName, List<string> columnNames, int valuesLimit)
        {
            return GetTableWithDistinctRows(tableName, columnNames);
        }

        //Retrieves distinct rows from the table with specified columns.
        public DataTable GetTableWithDistinctRows(string tableName, List<string> columnNames)
        {
            

            // tableName is used directly, but the column check below compares against the active
            // table's columns.
            DataTable dataTable = dataSet.Tables[tableName];

            if (dataTable == null)
            {
                return null;
            }

            List<string> tableColumns = GetColumnNames();

            // The column list passes when it equals the table's columns in order or is a subset of
            // them; otherwise null is returned.
            if ((columnNames.SequenceEqual(tableColumns) == false) && (new HashSet<string>(tableColumns).IsSupersetOf(columnNames) == false))
            {
                return null;
            }
                
            // ToTable with distinct set to true keeps only unique combinations of the requested
            // columns.
            return dataTable.DefaultView.ToTable(true, columnNames.ToArray());
        }

        /// <summary>
        /// Cleanup 
        /// </summary>
        public void Clear()
        {
            dataSet.Tables.Clear();
            dataSet.Clear();

            cachedDistinctValues.Tables.Clear();
            cachedDistinctValues.Clear();
            
        }

        /// <summary>
        /// Reads Xml from specified stream
        /// </summary>
        /// <param name="inputStream">Stream to read Xml from</param>
        public void LoadFromStream(Stream inputStream)
        {
            Clear();
            
            // Both datasets are read in turn from one stream, matching the order SaveToStream
            // writes them, each with the schema written before its data.
            using (XmlReader reader = XmlReader.Create(inputStream, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            {
                dataSet.ReadXml(reader, XmlReadMode.ReadSchema);
                cachedDistinctValues.ReadXml(reader, XmlReadMode.ReadSchema);
            }
            
        }
        
        /// <summary>
        /// Writes Xml to specified stream
        /// </summary>
        /// <param name="outputStream">Stream to write Xml to</param>
        public void SaveToStream(Stream outputStream)
        {
            using (XmlWriter writer = XmlWriter.Create(outputStream, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            {
                dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
                cachedDistinctValues.WriteXml(writer, XmlWriteMode.WriteSchema);
            }
        }

        #region Loading functions

        /// <summary>
        /// Loads data retrieved from specified data reader -- wrapper to save old methods behaviour
        /// </summary>
        /// <param name="dataReader">DataReader to load data from</param>
        /// <param name="tableName">Name of table in DataReader</param>
        public void LoadDataFromReader(DataReader dataReader, string tableName)
        {
            LoadDataFromReader(dataReader, tableName, NO_ROWS_LIMIT);
        }

        /// <summary>
        /// Loads data retrieved from specified data reader
        /// </summary>
        /// <param name="dataReader">DataReader to load data from</param>
        /// <param name="tableName">Name of table in DataReader</param>
        /// <param name="rowsLimit">Maximum rows number to read</param>
        public void LoadDataFromReader(DataReader dataReader, string tableName, int rowsLimit)
        {
            // The reader is requested before the old tables are cleared, so a failing query leaves
            // the current data untouched.
            IDataReader reader = dataReader.ExecuteReader(tableName, "", "", rowsLimit);

            dataSet.Tables.Clear();
            cachedDistinctValues.Tables.Clear();

            ActiveTableName = TABLE_NAME_POSITIONS;

            DataTable dataTable = dataSet.Tables.Add(TABLE_NAME_POSITIONS);

            int fieldCount = reader.FieldCount;

            // Columns are declared with converted types before loading so that Load fills typed
            // columns.
            for (int i = 0; i < fieldCount; i++)
            {
                Type fieldType = OleDBTypeConversionHelper.ConvertOleDBTypeToSystemType(reader.GetDataTypeName(i));
                dataTable.Columns.Add(reader.GetName(i), fieldType);
            }

            // Loading always goes into the Positions table, whatever tableName was queried.
            dataSet.Load(reader, LoadOption.PreserveChanges, TABLE_NAME_POSITIONS);
        }



        #endregion



        /// <summary>
        /// Gets the number of rows in the currently active table
        /// </summary>
        public int GetRowsNumber()
        {
            CheckIfActiveTableDefined();

            return GetRowsNumber(ActiveTableName);
        }

        /// <summary>
        /// Gets the number of rows in the specified table
        /// </summary>
        /// <param name="tableName">Table name to get row number for</param>
        public int GetRowsNumber(string tableName)
        {
            DataTable dataTable = dataSet.Tables[tableName];

            if (dataTable == null) return 0;

            return dataTable.Rows.Count;
        }

        public List<string> GetColumnNames()
        {
            CheckIfActiveTableDefined();
            return GetColumnNames(ActiveTableName);
        }

        public List<KeyValuePair<string, Type>> GetColumnNamesWithTypes()
        {
            CheckIfActiveTableDefined();
            return GetColumnNamesWithTypes(ActiveTableName);
        }

        /// <summary>
        /// Fills the list with names of columns in the specified table
        /// </summary>
        /// <param name="tableName">Name of table to retrieve column names for</param>
        public List<string> GetColumnNames(string tableName)
        {
            List<string> result = new List<string>();


            DataTable dataTable = dataSet.Tables[tableName];

            if (dataTable == null)
            {
                return result;
            }
            foreach (DataColumn column in dataTable.Columns)
            {
                result.Add(column.ColumnName);
            }

            return result;
        }

        public List<KeyValuePair<string, Type>> GetColumnNamesWithTypes(string tableName)
        {
            var result = new List<KeyValuePair<string, Type>>();

            DataTable dataTable = dataSet.Tables[tableName];

            if (dataTable == null)
            {
                return result;
            }

            foreach (DataColumn column in dataTable.Columns)
            {
                result.Add(new KeyValuePair<string, Type>(column.ColumnName, column.DataType));
            }

            return result;
        }

        /// <summary>
        /// Loads values from specified column into list
        /// </summary>
        /// <param name="columnName">Column name to load data from</param>
        /// <param name="valuesLimit">Maximum values number to load</param>
        public List<string> GetColumnValues(string columnName, int valuesLimit)
        {
            CheckIfActiveTableDefined();
            return GetColumnValues(ActiveTableName, columnName, valuesLimit);
        }

        /// <summary>
        /// Loads values from specified table's specified column into list
        /// </summary>
        /// <param name="tableName">Name of table to load data from</param>
        /// <param name="columnName">Column name to load data from</param>
        /// <param name="valuesLimit">Maximum values number to load</param>
        public List<string> GetColumnValues(string tableName, string columnName, int valuesLimit)
        {
            return GetColumnValuesFromTable(dataSet.Tables[tableName], columnName, valuesLimit, false);
        }

        private List<string> GetColumnValuesFromTable(DataTable dataTable, string columnName, int valuesLimit, bool allowNull)
        {
            List<string> result = new List<string>();

            if (dataTable == null || dataTable.Columns[columnName] == null)
            {
                return result;
            }

            // The filter keeps only rows where the column is not NULL; the column name is wrapped
            // so names with spaces or symbols still parse in the filter.
            DataRow[] dataRows = allowNull ? dataTable.Select() : dataTable.Select(string.Format("{0} is not NULL", StringHelper.EmbraceColumnName(columnName)));

            // With a limit of zero or less, maxIndex is at most zero and the check after the first
            // add stops the loop, so one value is still returned when rows exist.
            var maxIndex = Math.Min(dataRows.Count(), valuesLimit);


            int i = 0;
            foreach (DataRow dataRow in dataRows)
            {
                result.Add(dataRow[columnName].ToString());

                if (++i >= maxIndex)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads all distinct values from specified table's specified column into sorted list
        /// </summary>
        /// <param name="columnName">Column name to load data from</param>
        /// <param name="valuesLimit">Maximum values number to load</param>
        public List<string> GetUniqueColumnValues(string columnName, int valuesLimit)
        {
            CheckIfActiveTableDefined();
            return GetUniqueColumnValues(ActiveTableName, columnName, valuesLimit);
        }

        /// <summary>
        /// Loads all distinct values from specified table's specified column into sorted list
        /// </summary>
        /// <param name="tableName">Name of table to load data from</param>
        /// <param name="columnName">Column name to load data from</param>
        /// <param name="valuesLimit">Maximum values number to load</param>
        public List<string> GetUniqueColumnValues(string tableName, string columnName, int valuesLimit)
        {
            List<string> result = new List<string>();

            DataTable dataTable = dataSet.Tables[tableName];

            if (dataTable == null || dataTable.Columns[columnName] == null)
            {
                return result;
            }

            // Once a column is cached, later calls reuse the cached full list of distinct values.
            DataTable cachedValuesTable = cachedDistinctValues.Tables[tableName];
            List<string> tempList = new List<string>();
            if (cachedValuesTable != null && cachedValuesTable.Columns[columnName] != null)
            {
                tempList = GetCachedDistinctValues(cachedValuesTable, columnName);
            }
            else
            {
                DataRow[] dataRows = dataTable.Select(string.Format("{0} is not NULL", StringHelper.EmbraceColumnName(columnName)));

                foreach (DataRow dataRow in dataRows)
                {
                    tempList.Add(dataRow[columnName].ToString());
                }

                // Distinct runs on string forms, so values that print the same count as one.
                tempList = tempList.Distinct().ToList();

                // The cache stores all distinct values in first-seen order, before any limit.
                AddDistinctValuesToCache(tableName, columnName, tempList);
            }

            var maxIndex = Math.Min(tempList.Count(), valuesLimit);


            int i = 0;
            foreach (string s in tempList)
            {
                result.Add(s);

                if (++i >= maxIndex)
                {
                    break;
                }
            }

            result.Sort();

            return result;

        }

        protected List<string> GetCachedDistinctValues(DataTable cachedValuesTable,string cachedValuesColumnName)
        {
            if (cachedValuesTable.Columns[cachedValuesColumnName] == null)
            {
                // The second argument sets the exception's parameter name, not a value for the {0}
                // placeholder.
                throw new ArgumentException("No column with name {0} exists for Cached Distinct Values table!", cachedValuesColumnName);
            }

            List<string> resultList = new List<string>();

            DataRow[] dataRows = cachedValuesTable.Select(string.Format("{0} is not NULL", StringHelper.EmbraceColumnName(cachedValuesColumnName)));
            foreach (DataRow dataRow in dataRows)
            {
                resultList.Add(dataRow[cachedValuesColumnName].ToString());
            }


            return resultList;
        }

        private void AddDistinctValuesToCache(string tableName, string columnName, List<string> resultList)
        {
            //Cache the values to add in future not to retrieve distinct values from table every time
            DataTable cachedValuesTable = cachedDistinctValues.Tables[tableName];
            if (cachedValuesTable == null)
            {
                // Cache tables and columns are created on first use; their columns take the
                // default string type.
                cachedValuesTable = cachedDistinctValues.Tables.Add(tableName);
            }

            if (cachedValuesTable.Columns[columnName] == null)
            {
                cachedValuesTable.Columns.Add(columnName);
            }

            foreach (string s in resultList)
            {
                DataRow newRow = cachedValuesTable.NewRow();
                newRow[columnName] = s;
                cachedValuesTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Guards the overloads that use ActiveTableName, throwing when it is null or empty.
        /// </summary>
        protected void CheckIfActiveTableDefined()
        {
            if (string.IsNullOrEmpty(ActiveTableName))
            {
                throw new Exception("Define an Active Table prior to calling this method!");
            }
        }

        #endregion
    }
}
