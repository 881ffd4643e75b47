using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;

namespace MidaDor
{
    /// <summary>
    /// Reads CSV files into DataTables and writes them back, and runs the text-file commands of
    /// the utilities (look-up, filter, select, group, union, concatenate, add column) on files and
    /// on DataTables. Every column read is text. The processing type chooses the reader:
    /// ExternalLibraryProcessing parses the file with CsvHelper, OLEDBProcessing reads it as a
    /// table of an OLE DB text connection on its folder.
    /// </summary>
    public class RSCSVHelper
    {
        /// <summary>
        /// When true, a written value holding the delimiter, a quote or a line break is put in
        /// quotes (quotes inside doubled); when false it is written as it is.
        /// </summary>
        public static bool embraceCommaContent = true;

        /// <summary>
        /// Delimiter of the files read and written.
        /// </summary>
        public static string delim = ",";

        private const string qualifier = "\"";
        private const string OLEDB_TEXT_CONNECTION = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"text;HDR=Yes;FMT=Delimited\"";

        public RSCSVHelper(CSVProcessingType processingType)
        {
            ProcessingType = processingType;
        }

        public CSVProcessingType ProcessingType { get; private set; }

        /// <summary>
        /// Folder that a command keeps a copy of its input file in before writing over it. Empty
        /// or a folder that does not exist: no copy is kept.
        /// </summary>
        public string BackupDir { get; set; }

        #region reading

        public DataTable CSVtoDataTable(string csvSource)
        {
            string outputMsg;
            return CSVtoDataTable(csvSource, out outputMsg);
        }

        /// <summary>
        /// Reads the file with its header line as the column names; the table is named by the
        /// file name. outputMsg tells how many records had another number of fields than the
        /// header (missing fields read empty, extra fields are dropped), empty when none had.
        /// </summary>
        public DataTable CSVtoDataTable(string csvSource, out string outputMsg)
        {
            DataTable dt;
            outputMsg = string.Empty;
            if (ProcessingType == CSVProcessingType.OLEDBProcessing)
                dt = ReadWithOleDb(csvSource);
            else
                dt = ReadWithCsvHelper(csvSource, out outputMsg);
            dt.TableName = Path.GetFileName(csvSource);
            return dt;
        }

        private static DataTable ReadWithCsvHelper(string csvSource, out string outputMsg)
        {
            int mismatches = 0;
            CsvReaderOptions options = new CsvReaderOptions
            {
                Separator = delim[0],
                HasHeader = true
            };

            DataTable dt = new DataTable();
            using (CsvReader reader = CsvReader.FromFile(csvSource, options))
            {
                foreach (string name in reader.Headers)
                    dt.Columns.Add(name, typeof(string));
                while (reader.Read())
                {
                    if (reader.FieldCount != dt.Columns.Count)
                        mismatches++;
                    DataRow row = dt.NewRow();
                    for (int i = 0; i < dt.Columns.Count; i++)
                        row[i] = i < reader.FieldCount ? reader.GetString(i) : string.Empty;
                    dt.Rows.Add(row);
                }
            }

            outputMsg = mismatches == 0 ? string.Empty
                : string.Format("{0} record(s) of {1} do not have {2} fields", mismatches, csvSource, dt.Columns.Count);
            return dt;
        }

        private static DataTable ReadWithOleDb(string csvSource)
        {
            DataTable dt = new DataTable();
            string folder = Path.GetDirectoryName(Path.GetFullPath(csvSource));
            using (OleDbConnection conn = new OleDbConnection(string.Format(OLEDB_TEXT_CONNECTION, folder)))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("SELECT * FROM [" + Path.GetFileName(csvSource) + "]", conn);
                new OleDbDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// The first column of each record as the key and the second (or the first again, when
        /// there is only one) as the value; the header line is not an entry. A repeated key
        /// keeps its first value.
        /// </summary>
        public Hashtable CSVtoHashtable(string csvSource)
        {
            Hashtable ht = new Hashtable();
            foreach (DataRow row in CSVtoDataTable(csvSource).Rows)
            {
                string key = row[0].ToString();
                if (key.Length > 0 && !ht.ContainsKey(key))
                    ht.Add(key, row[row.Table.Columns.Count > 1 ? 1 : 0].ToString());
            }
            return ht;
        }

        /// <summary>
        /// Reads a source by its type: "oledb" through an OLE DB text connection, anything else
        /// ("csv") as CSV text.
        /// </summary>
        private DataTable ReadSource(string source, string sourceType)
        {
            if (string.Equals(sourceType, "oledb", StringComparison.OrdinalIgnoreCase))
            {
                DataTable dt = ReadWithOleDb(source);
                dt.TableName = Path.GetFileName(source);
                return dt;
            }
            return new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing).CSVtoDataTable(source);
        }

        #endregion

        #region writing

        /// <summary>
        /// Writes the table with a header line of its column names. quoteAll puts every value in
        /// quotes; append adds the rows (without a header) to an existing file; delimiter null
        /// takes the static delim.
        /// </summary>
        public static void DataTableToCSV(DataTable dt, string path, bool quoteAll = false, bool append = false, string delimiter = null)
        {
            string separator = delimiter ?? delim;
            bool writeHeader = !(append && File.Exists(path) && new FileInfo(path).Length > 0);
            using (StreamWriter writer = new StreamWriter(path, append))
            {
                if (writeHeader)
                {
                    writer.WriteLine(string.Join(separator, dt.Columns.Cast<DataColumn>().Select(c => QuoteValue(c.ColumnName, separator, quoteAll))));
                }
                foreach (DataRow row in dt.Rows)
                {
                    writer.WriteLine(string.Join(separator, row.ItemArray.Select(v => QuoteValue(ValueToString(v), separator, quoteAll))));
                }
            }
        }

        /// <summary>
        /// header gets the column names and body one line per row, each value wrapped in
        /// textQualifier, separated by the static delim.
        /// </summary>
        public static void LINQResultsToString(IQueryable<DataRow> rows, ref string body, ref string header, string textQualifier, bool includeHeader)
        {
            StringBuilder sb = new StringBuilder();
            DataTable table = null;
            foreach (DataRow row in rows)
            {
                table = row.Table;
                sb.Append(string.Join(delim, row.ItemArray.Select(v => textQualifier + ValueToString(v) + textQualifier)));
                sb.Append(Environment.NewLine);
            }
            body = sb.ToString();
            if (includeHeader && table != null)
                header = string.Join(delim, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + Environment.NewLine;
        }

        /// <summary>
        /// Renames the numbered header columns prefix1, prefix2... to the names that
        /// indexToName holds for 1, 2...; a number it does not hold keeps its column name.
        /// </summary>
        public static void ReplaceHeadersLine(ref string header, string prefix, Hashtable indexToName, string delimiter)
        {
            string line = header.TrimEnd('\r', '\n');
            string lineEnd = header.Substring(line.Length);
            string[] names = line.Split(new[] { delimiter }, StringSplitOptions.None);
            for (int i = 0; i < names.Length; i++)
            {
                int index;
                if (names[i].StartsWith(prefix) && int.TryParse(names[i].Substring(prefix.Length), out index) && indexToName.ContainsKey(index))
                    names[i] = indexToName[index].ToString();
            }
            header = string.Join(delimiter, names) + lineEnd;
        }

        public static string NullToString(string value)
        {
            return value ?? string.Empty;
        }

        private static string ValueToString(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string QuoteValue(string value, string separator, bool quoteAll)
        {
            bool needsQuotes = quoteAll || (embraceCommaContent
                && (value.Contains(separator) || value.Contains(qualifier) || value.Contains("\n") || value.Contains("\r")));
            return needsQuotes ? qualifier + value.Replace(qualifier, qualifier + qualifier) + qualifier : value;
        }

        /// <summary>
        /// Writes the table to outputFile, or over inputFile when outputFile is empty (keeping a
        /// copy of it in BackupDir first).
        /// </summary>
        private void WriteResult(DataTable dt, string inputFile, string outputFile)
        {
            if (string.IsNullOrEmpty(outputFile))
            {
                outputFile = inputFile;
            }
            if (outputFile == inputFile && !string.IsNullOrEmpty(BackupDir) && Directory.Exists(BackupDir))
            {
                File.Copy(inputFile, Path.Combine(BackupDir, Path.GetFileName(inputFile)), true);
            }
            DataTableToCSV(dt, outputFile);
        }

        private static string[] SplitList(string list, string separator)
        {
            return list.Split(new[] { string.IsNullOrEmpty(separator) ? "," : separator }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        #endregion

        #region process log

        /// <summary>
        /// Cleans a position-log CSV for reading: blank lines go, and a record whose quoted field
        /// runs over line breaks is joined into one line. The result is written beside the
        /// source as name_clean.csv, and csvSource then names that file.
        /// </summary>
        public void cleanupProcessLog(ref string csvSource)
        {
            List<string> lines = new List<string>();
            string pending = null;
            foreach (string line in File.ReadAllLines(csvSource))
            {
                string current = pending == null ? line : pending + " " + line;
                if (current.Count(c => c == '"') % 2 == 1)
                {
                    pending = current;
                    continue;
                }
                pending = null;
                if (current.Trim().Length > 0)
                    lines.Add(current);
            }
            if (pending != null)
                lines.Add(pending);

            string cleaned = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(csvSource)), Path.GetFileNameWithoutExtension(csvSource) + "_clean.csv");
            File.WriteAllLines(cleaned, lines);
            csvSource = cleaned;
        }

        #endregion

        #region look-up

        /// <summary>
        /// Adds to each record of the input the columns of the look-up record with the same
        /// lookupCol value (see lookupDataByColToTable). columnName lists the look-up columns to
        /// take (comma-separated, empty: all), prefix goes before their names, and
        /// configurationPath, when given, names a LookUpConfiguration whose look-ups follow.
        /// </summary>
        public void lookupDataByCol(string inputSource, string inputSourceType, string lookupSource, string lookupSourceType,
                                    string lookupCol, string outputFile, string columnName, string prefix, string configurationPath)
        {
            DataTable source = ReadSource(inputSource, inputSourceType);
            DataTable lookup = ReadSource(lookupSource, lookupSourceType);
            DataTable result = lookupDataByColToTable(source, lookup, lookupCol, columnName, prefix, source.TableName);

            if (!string.IsNullOrEmpty(configurationPath))
            {
                foreach (LookUpConfiguration.LookUpSettings settings in LookUpConfiguration.Load(configurationPath).Configuration)
                {
                    result = lookupDataByColToTable(result, ReadSource(settings.LookupFile, "csv"), settings.LookupCol, settings.ColumnName, settings.Prefix, result.TableName);
                }
            }

            WriteResult(result, inputSource, outputFile);
        }

        /// <summary>
        /// A left join on lookupCol: every source row is kept, with the look-up columns of the
        /// first look-up row whose lookupCol value equals its own (empty when there is none).
        /// columnName lists the look-up columns to add, comma-separated; empty adds every look-up
        /// column but lookupCol. Each added column is named prefix + its look-up name.
        /// </summary>
        public DataTable lookupDataByColToTable(DataTable source, DataTable lookup, string lookupCol, string columnName, string prefix, string tableName)
        {
            string[] columns = string.IsNullOrEmpty(columnName)
                ? lookup.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c != lookupCol).ToArray()
                : SplitList(columnName, ",");

            DataTable result = source.Copy();
            result.TableName = tableName;
            foreach (string column in columns)
            {
                result.Columns.Add(prefix + column, typeof(string));
            }

            Dictionary<string, DataRow> index = new Dictionary<string, DataRow>();
            foreach (DataRow row in lookup.Rows)
            {
                string key = row[lookupCol].ToString();
                if (!index.ContainsKey(key))
                    index.Add(key, row);
            }

            foreach (DataRow row in result.Rows)
            {
                DataRow match;
                if (index.TryGetValue(row[lookupCol].ToString(), out match))
                {
                    foreach (string column in columns)
                        row[prefix + column] = match[column].ToString();
                }
            }
            return result;
        }

        #endregion

        #region file commands

        /// <summary>
        /// Keeps the records whose filterCol value is one of the values in filterCriteria
        /// (separated by delimiter). An empty outputFile writes over the input.
        /// </summary>
        public void filterDataByCol(string inputFile, string filterCol, string filterCriteria, string outputFile, string delimiter = ",")
        {
            DataTable dt = CSVtoDataTable(inputFile);
            WriteResult(filterDataByCol(dt, filterCol, filterCriteria, delimiter), inputFile, outputFile);
        }

        public DataTable filterDataByCol(DataTable source, string filterCol, string filterCriteria)
        {
            return filterDataByCol(source, filterCol, filterCriteria, ",");
        }

        private DataTable filterDataByCol(DataTable source, string filterCol, string filterCriteria, string delimiter)
        {
            HashSet<string> values = new HashSet<string>(SplitList(filterCriteria, delimiter));
            DataTable result = source.Clone();
            foreach (DataRow row in source.Rows)
            {
                if (values.Contains(row[filterCol].ToString().Trim()))
                    result.ImportRow(row);
            }
            return result;
        }

        /// <summary>
        /// Keeps the columns of fieldList (separated by delimiter), in that order.
        /// </summary>
        public void selectCols(string inputFile, string outputFile, string fieldList, string delimiter)
        {
            WriteResult(selectCols(CSVtoDataTable(inputFile), fieldList, delimiter), inputFile, outputFile);
        }

        public DataTable selectCols(DataTable source, string fieldList, string delimiter)
        {
            string[] fields = SplitList(fieldList, delimiter);
            return new DataView(source).ToTable(source.TableName, false, fields);
        }

        /// <summary>
        /// One record per distinct value of groupCol with the number of records holding it, in a
        /// column named operation ("Count").
        /// </summary>
        public void groupDataByCol(string inputFile, string outputFile, string groupCol, string operation, string delimiter)
        {
            WriteResult(groupDataByCol(CSVtoDataTable(inputFile), groupCol, operation), inputFile, outputFile);
        }

        public DataTable groupDataByCol(DataTable source, string groupCol, string aggregateColumnName)
        {
            DataTable result = new DataTable(source.TableName);
            result.Columns.Add(groupCol, typeof(string));
            result.Columns.Add(aggregateColumnName, typeof(int));
            foreach (var group in source.AsEnumerable().GroupBy(row => row[groupCol].ToString()))
            {
                result.Rows.Add(group.Key, group.Count());
            }
            return result;
        }

        /// <summary>
        /// The records of the input followed by those of unionFile, matched by column name; a
        /// column only one file has is empty for the other's records. An empty outputFile writes
        /// over the input.
        /// </summary>
        public void unionFiles(string inputFile, string unionFile, string outputFile)
        {
            WriteResult(unionFiles(CSVtoDataTable(inputFile), CSVtoDataTable(unionFile)), inputFile, outputFile);
        }

        public DataTable unionFiles(DataTable source, DataTable unionTable)
        {
            DataTable result = source.Copy();
            foreach (DataColumn column in unionTable.Columns)
            {
                if (!result.Columns.Contains(column.ColumnName))
                    result.Columns.Add(column.ColumnName, column.DataType);
            }
            foreach (DataRow row in unionTable.Rows)
            {
                DataRow newRow = result.NewRow();
                foreach (DataColumn column in unionTable.Columns)
                    newRow[column.ColumnName] = row[column];
                result.Rows.Add(newRow);
            }
            return result;
        }

        /// <summary>
        /// Replaces the dots in the column names with underscores.
        /// </summary>
        public void FixNamesWithDots(DataTable dt)
        {
            foreach (DataColumn column in dt.Columns)
            {
                column.ColumnName = column.ColumnName.Replace(".", "_");
            }
        }

        /// <summary>
        /// Adds a column newColumnName holding the values of columnList (separated by delimiter)
        /// joined with colDelimiter; the file is written over.
        /// </summary>
        public void concatenateCols(string inputFile, string columnList, string newColumnName, string colDelimiter, string delimiter)
        {
            WriteResult(concatenateCols(CSVtoDataTable(inputFile), columnList, newColumnName, colDelimiter, delimiter), inputFile, string.Empty);
        }

        public DataTable concatenateCols(DataTable source, string columnList, string newColumnName, string colDelimiter)
        {
            return concatenateCols(source, columnList, newColumnName, colDelimiter, ",");
        }

        private DataTable concatenateCols(DataTable source, string columnList, string newColumnName, string colDelimiter, string delimiter)
        {
            string[] columns = SplitList(columnList, delimiter);
            DataTable result = source.Copy();
            result.Columns.Add(newColumnName, typeof(string));
            foreach (DataRow row in result.Rows)
            {
                row[newColumnName] = string.Join(colDelimiter, columns.Select(c => row[c].ToString()));
            }
            return result;
        }

        /// <summary>
        /// Adds a column holding columnValue in every record; the file is written over.
        /// </summary>
        public void addCol(string inputFile, string columnName, string columnValue)
        {
            WriteResult(addCol(CSVtoDataTable(inputFile), columnName, columnValue), inputFile, string.Empty);
        }

        public DataTable addCol(DataTable source, string columnName, string columnValue)
        {
            DataTable result = source.Copy();
            result.Columns.Add(columnName, typeof(string));
            foreach (DataRow row in result.Rows)
            {
                row[columnName] = columnValue;
            }
            return result;
        }

        #endregion
    }
}
