/*
 * Holds the names of service columns used in processing, as a lazily created singleton. Init must
 * run before RowIDColumnName is read. For CSV it reuses the generated row-number column name. For
 * OLEDB it takes the name from a "Row ID" key inside the connection string. For any other
 * connection type it records only the type and leaves RowIDColumnName as it was. The rule-name and
 * row-number names are fixed constants.
 */
using SOLRETOR.Data.Enums;
using System;
using System.Data.OleDb;

namespace RSTranslator.Utils
{
    public class ServiceColumnsHelper
    {
        static string RULE_NAME = "RSTranslator_Processing_Rule_Name";
        static string CONNECTION_STRING_COLUMN_NAME_TOKEN = "Row ID";
        static string DEFAULT_ROW_NUMBER_COLUMN_NAME = "RSTranslator_Processing_Row_Number";

        static object syncRoot = new object();
        /// <summary>
        /// The field is volatile and uses double-checked locking, so the lock is taken only while
        /// no instance exists yet, and every thread sees the fully built object.
        /// </summary>
        static volatile ServiceColumnsHelper instance;
        
        public static ServiceColumnsHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ServiceColumnsHelper();
                    }
                }

                return instance;
            }
        }

        public string RowIDColumnName
        {
            get;
            private set;
        }
        public string OverlappedColumnRowNumberColumn
        {
            get
            {
                return DEFAULT_ROW_NUMBER_COLUMN_NAME;
            }
        }
        public string RuleNameColumnName
        {
            get 
            {
                return RULE_NAME;
            }
        }

        public DBConnectionType ConnectionType
        {
            get;
            private set;
        }


        public void Init(string connectionString, DBConnectionType connectionType)
        {
            this.ConnectionType = connectionType;
            if (connectionType == DBConnectionType.CSV)
            {
                RowIDColumnName = DEFAULT_ROW_NUMBER_COLUMN_NAME;
            }
            else if (connectionType == DBConnectionType.OLEDB)
            {
				// Example: a connection string holding Row ID=RecId yields "RecId".
				string customKTXRowID = GetColumnNameFromConnectionString(connectionString);
				if (String.IsNullOrEmpty(customKTXRowID))
				{
					// ConnectionType is already assigned at this point, so it stays set even
					// though Init throws.
					throw new Exception("No RowID column name in connection string:" + connectionString);
				}
				else
				{
					RowIDColumnName = customKTXRowID;
				}
            }
        }

        public static string GetColumnNameFromConnectionString(string connectionString)
        {
            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = connectionString;
			// DbConnectionStringBuilder keys compare case-insensitively, so "row id" also matches;
			// an absent key returns empty, and Init turns that into an exception.
			if (!connectionStringBuilder.ContainsKey(CONNECTION_STRING_COLUMN_NAME_TOKEN))
				return string.Empty;

            return connectionStringBuilder[CONNECTION_STRING_COLUMN_NAME_TOKEN] as string;
        }
	}
}
