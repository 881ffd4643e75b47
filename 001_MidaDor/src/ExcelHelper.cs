/*
 * Reads Excel workbooks through OLE DB, with one ExcelLibrary call for a single cell.
 * GetConfiguration fills an ExcelConfiguration from an XML file, and GetConnectionString joins
 * those settings with the file path. ReadExcelFile, ReadExcelWorksheet and GetRangeScalarValue
 * each open a new connection from that string. A second path builds its string from the fixed
 * template field and keeps one cached OleDbConnection for Connect and GetSchema. GetReportDate
 * turns the configured cell's Excel serial number into a yyyyMMdd integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

namespace MidaDor {
    public class ExcelConfiguration {
        public string FilePath { get; set; }
        public string Provider { get; set; }
        public string ExtendedProperties { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// Keys are worksheet names as written in the config and values are range suffixes;
        /// ReadExcelFile looks keys up by schema table name, so a key needs the trailing $, as in
        /// Sheet1$ mapped to A1:D50.
        /// </summary>
        public Hashtable SheetRanges { get; set; }
        public ExcelCell DateCell { get; set; }
    }
    public class ExcelCell {
        public string Worksheet { get; set; }
        /// <summary>
        /// Row and Col are 1-based; GetCellValue subtracts one from each.
        /// </summary>
        public int Row { get; set; }
        public int Col { get; set; }
    }
    public class ExcelRange {
        public string Worksheet { get; set; }
        /// <summary>
        /// Worksheet and Range are joined directly inside the query's brackets, so Worksheet
        /// carries the $, as in Sheet1$ followed by A1:A1.
        /// </summary>
        public string Range { get; set; }
        public ExcelRange(string ws, string r) {
            Worksheet = ws;
            Range = r;
        }
        public ExcelRange() {
        }
    }
    public class ExcelWorkbook {
        public string FilePath { get; set; }
    }
    public class ExcelHelper {
        /// <summary>
        /// A template with one slot for the file path and headers turned off; only the
        /// ConnectionString property reads it.
        /// </summary>
        string connectionString = "Provider = Microsoft.ACE.OLEDB.12.0; Data Source = {0}; Extended Properties =\"Excel 8.0;HDR=NO\"";
        private string filepath = string.Empty;
        private OleDbConnection con;
        private ExcelConfiguration config;

        /// <summary>
        /// Loads the XML config before Connect; Connect only compares and discards a cached
        /// connection and never opens one.
        /// </summary>
        public ExcelHelper(string path, string configFile) {
            filepath = path;
            config = new ExcelConfiguration();
            GetConfiguration(configFile);
            Connect();
        }
        /// <summary>
        /// With this constructor filepath stays empty and every config property stays null until
        /// GetConfiguration runs.
        /// </summary>
        public ExcelHelper() {
            config = new ExcelConfiguration();
        }
        public void GetConfiguration(string configPath) {
			 try {
				XDocument xDoc = XDocument.Load(configPath);
				config.DateCell = new ExcelCell();
				config.SheetRanges = new Hashtable();
				// Only the first workbook element is read; a missing Provider or
				// ExtendedProperties attribute fails on .Value and is reported through the catch
				// below, as is a repeated worksheet name rejected by Hashtable.Add.
				XElement xmlWorkbook = xDoc.Descendants("workbook").First();
				config.Extension = "xls";
				config.Provider = xmlWorkbook.Attribute("Provider").Value;
				config.ExtendedProperties = xmlWorkbook.Attribute("ExtendedProperties").Value;
				if (xmlWorkbook.Descendants("worksheetRange").Any()) {
                    foreach (XElement e in xmlWorkbook.Descendants("worksheetRange")) {
                        config.SheetRanges.Add(e.Element("worksheet").Value, e.Element("range").Value);
                    }
				}
				if (xmlWorkbook.Elements("workbookReportDate").Any()) {
                    XElement xmlDateCell = xmlWorkbook.Element("workbookReportDate");
                    config.DateCell.Worksheet = xmlDateCell.Element("worksheet").Value;
                    config.DateCell.Row = int.Parse(xmlDateCell.Element("row").Value);
                    config.DateCell.Col = int.Parse(xmlDateCell.Element("column").Value);
				} 
            }  catch (Exception ex) {
				// Only the config path and the original message are kept; the inner exception is
				// not attached.
				throw new Exception("Error reading Excel Configuration at " + configPath + ":" + ex.Message);
			}
		}
		public string GetRangeValue(string worksheet,string range) {
            ExcelRange r = new ExcelRange(worksheet,range);
            return GetRangeScalarValue(r);
        }
        /// <summary>
        /// Excel serial 1 is the day after this base date, and Excel counts a leap day in 1900 that
        /// never existed, so serials above 59 are reduced by one before being added. Serial 61 adds
        /// 60 days, which lands on the same day that Excel shows for 61. A cell that is not an
        /// integer adds nothing, so the base date itself is returned as yyyyMMdd.
        /// </summary>
        public int GetReportDate() {
			int excelDate = 0;
			DateTime dtInitial;
			int  reportDate=0;
			try {
				dtInitial = new DateTime(1899,12,31);
				// DateCell.Row and Col come from the workbookReportDate element; without that
				// element both stay 0.
				if (int.TryParse(GetCellValue(config.DateCell.Row,config.DateCell.Col),out excelDate)) {
					if (excelDate > 59) {
						excelDate--;
					}
					dtInitial = dtInitial.AddDays(excelDate);
				}				
				 reportDate = int.Parse(dtInitial.ToString("yyyyMMdd"));
			}
			catch (Exception ex) {
				throw new Exception("Error returning Report Date: " + ex.Message);
			}
			return reportDate;
		}
		/// <summary>
		/// Builds key=value pairs from the configured provider, the extended properties and
		/// filepath, each pair followed by a semicolon, with the values inserted without quoting.
		/// </summary>
		public string GetConnectionString() {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props["Provider"] = config.Provider;
            props["Extended Properties"] = config.ExtendedProperties;
            props["Data Source"] = filepath;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> prop in props) { 
                sb.Append(prop.Key); 
                sb.Append('='); 
                sb.Append(prop.Value); 
                sb.Append(';'); 
            }
            return sb.ToString();
        }
		public DataSet ReadExcelFile() {
			DataSet source = new DataSet();
            using (OleDbConnection conn = new OleDbConnection(GetConnectionString())) {
				conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                foreach (DataRow row in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows) {
                    // Sheet names that contain spaces come back wrapped in single quotes, so the
                    // quotes are removed before the $ test and the SheetRanges lookup.
                    string tableName = row["TABLE_NAME"].ToString().Replace("'", "");                   
					// Entries ending in $ are worksheets, and each needs a SheetRanges entry,
					// because a missing key gives null and ToString then throws.
					if (tableName.EndsWith("$")) {
						cmd.CommandText = "SELECT * FROM [" + tableName + config.SheetRanges[tableName].ToString() + "]";
						DataTable dt = new DataTable();
                        dt.TableName = tableName;
						OleDbDataAdapter da = new OleDbDataAdapter(cmd);                        
                        da.Fill(dt);
						source.Tables.Add(dt);
					}
                }
				cmd = null;
                
				conn.Close();
            }
			return source;
        }		
		public string GetRangeScalarValue(ExcelRange r) {
			string query = string.Empty;
			string rngValue = string.Empty;
			using (OleDbConnection conn = new OleDbConnection(GetConnectionString())) {
				conn.Open();
				OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
				query = "SELECT * FROM [" + r.Worksheet + r.Range + "]";
				cmd.CommandText = query;
                DataTable dt = new DataTable();
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                da.Fill(dt);
                rngValue = dt.Columns[0].ToString();
				conn.Close();
			}
            return rngValue ;
		}
		public string GetCellValue(int row, int col) {
            // Loads the whole workbook on every call and reads from the first worksheet, turning
            // the 1-based arguments into 0-based indexes.
            Workbook workBook = Workbook.Load(filepath);
            
            var objNum = workBook.Worksheets[0].Cells[row-1,col-1].Value;

            return objNum.ToString();
        }
		public DataTable ReadExcelWorksheet(string wsName,string range) {
            DataTable src = new DataTable();
            string query = string.Empty;
            using (OleDbConnection conn = new OleDbConnection(GetConnectionString())) {
				conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                foreach (DataRow row in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows) {
                    string tableName = row["TABLE_NAME"].ToString();                   
					
					// Compares against the raw schema name, so wsName is passed without the $ that
					// is appended here.
					if (tableName.Equals(wsName + "$")) {
						query = "SELECT COUNT(*) FROM [" + tableName + "]";
						cmd.CommandText = query;
						// The row count closes the range: for range A2:F and 120 rows the query
						// reads [Sheet1$A2:F120], so range must end in a column letter.
						string wsLen = cmd.ExecuteScalar().ToString();
						query = "SELECT * FROM [" + tableName + range + wsLen + "]";
						cmd.CommandText = query;
						OleDbDataAdapter da = new OleDbDataAdapter(cmd);
						da.Fill(src);
					}
                }
				cmd = null;                
				conn.Close();
            }
			return src;
        }

        private event EventHandler connectionStringChange;

       public String ConnectionString {
            get { 
                if (filepath !=string.Empty) return string.Format(connectionString,filepath); 
                return string.Empty;
            }
        }
        /// <summary>
        /// Created on first access and reused afterwards; it is not opened here.
        /// </summary>
        internal OleDbConnection Connection {
            get {
                if (con == null) {
                    OleDbConnection conn = new OleDbConnection();
                    conn.ConnectionString = ConnectionString;
                    con = conn;
                }
                return con;
            }
        }
        public void Connect() {
            // A cached connection whose string no longer equals ConnectionString is closed if
            // open, disposed and dropped, so the next access to Connection builds a new one.
            if (Connection != null && !Connection.ConnectionString.Equals(ConnectionString)) {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
                Connection.Dispose();
                con = null;
            }
            if (connectionStringChange != null)
                connectionStringChange(this, new EventArgs());
        }
		public DataTable GetSchema() {
			// Opens the cached connection on first use and leaves it open after returning.
			if (Connection.State != ConnectionState.Open) {
				Connection.Open();
			}
			return Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[]{ null, null, null, "TABLE" }); 
		}
	}
}
