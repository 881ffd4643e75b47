// Stand-in for System.Data.OleDb, which Mono leaves unimplemented (its Jet/ACE providers are
// Windows-only). Only the types and members SOLRETOR calls; compiled into each project that uses
// them (stubs/OleDb/OleDb.props). Statements run on SQLite through Mono.Data.Sqlite:
// - a text connection (Extended Properties naming "text") reads each CSV file of the Data Source
//   folder as a table named by its file name, loaded when a statement first names it (CsvTable);
// - an Excel connection (Extended Properties naming "Excel") reads the sheets of the workbook that
//   Data Source names as tables named Sheet1$ (ExcelTable);
// - any other connection opens the SQLite database file that Data Source names.
// The provider name is kept for display only.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : IDisposable
    {
        private SqliteConnection sqlite;
        private string textFolder;
        private string workbook;
        private bool workbookHeader;
        private readonly HashSet<string> loadedTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public string Provider
        {
            get { return Setting("Provider"); }
        }

        public string ServerVersion
        {
            get { return sqlite == null ? string.Empty : "SQLite " + sqlite.ServerVersion; }
        }

        public ConnectionState State
        {
            get { return sqlite == null ? ConnectionState.Closed : sqlite.State; }
        }

        public void Open()
        {
            string dataSource = Setting("Data Source");
            if (string.IsNullOrEmpty(dataSource))
                throw new OleDbException("The connection string names no Data Source.", null);

            if (Setting("Extended Properties").IndexOf("text", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (!Directory.Exists(dataSource))
                    throw new OleDbException("'" + dataSource + "' is not a valid path.", null);
                textFolder = dataSource;
                sqlite = new SqliteConnection("Data Source=:memory:");
            }
            else if (Setting("Extended Properties").IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (!File.Exists(dataSource))
                    throw new OleDbException("Could not find file '" + dataSource + "'.", null);
                workbook = dataSource;
                workbookHeader = ConnectionString.Replace(" ", string.Empty).IndexOf("HDR=NO", StringComparison.OrdinalIgnoreCase) < 0;
                sqlite = new SqliteConnection("Data Source=:memory:");
            }
            else
            {
                if (!File.Exists(dataSource))
                    throw new OleDbException("Could not find file '" + dataSource + "'.", null);
                sqlite = new SqliteConnection("Data Source=" + dataSource);
            }

            sqlite.Open();
        }

        public void Close()
        {
            if (sqlite != null)
                sqlite.Dispose();
            sqlite = null;
            loadedTables.Clear();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// One row per table (TABLE_NAME, TABLE_TYPE "TABLE"): the CSV files of a text folder or the
        /// tables of the database. The fourth restriction, when given, filters TABLE_TYPE.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable table = new DataTable("Tables");
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));

            IEnumerable<string> names;
            if (textFolder != null)
            {
                names = Directory.GetFiles(textFolder).Select(Path.GetFileName).Where(CsvTable.IsTextFile);
            }
            else if (workbook != null)
            {
                names = ExcelTable.SheetNames(workbook);
            }
            else
            {
                List<string> tableNames = new List<string>();
                using (SqliteCommand command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", Sqlite))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        tableNames.Add(reader.GetString(0));
                }
                names = tableNames;
            }

            string tableType = restrictions != null && restrictions.Length > 3 ? restrictions[3] as string : null;
            if (tableType == null || tableType == "TABLE")
            {
                foreach (string name in names)
                    table.Rows.Add(name, "TABLE");
            }

            return table;
        }

        internal SqliteConnection Sqlite
        {
            get
            {
                if (sqlite == null)
                    throw new InvalidOperationException("The connection is not open.");
                return sqlite;
            }
        }

        /// <summary>
        /// For a text connection, loads each CSV file of the folder that the statement names and
        /// that is not loaded yet; for an Excel connection, each sheet or range it names.
        /// </summary>
        internal void LoadTablesNamedIn(string statement)
        {
            if (workbook != null)
            {
                foreach (string name in ExcelTable.TablesNamedIn(statement).Where(name => !loadedTables.Contains(name)).ToList())
                {
                    ExcelTable.Load(Sqlite, workbook, name, workbookHeader);
                    loadedTables.Add(name);
                }
                return;
            }

            if (textFolder == null)
                return;

            foreach (string file in Directory.GetFiles(textFolder))
            {
                string name = Path.GetFileName(file);
                if (CsvTable.IsTextFile(name) && !loadedTables.Contains(name)
                    && statement.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    CsvTable.Load(Sqlite, textFolder, name);
                    loadedTables.Add(name);
                }
            }
        }

        private string Setting(string key)
        {
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty };
            object value;
            return builder.TryGetValue(key, out value) ? Convert.ToString(value).Trim() : string.Empty;
        }
    }

    internal sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
    }

    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    internal sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
