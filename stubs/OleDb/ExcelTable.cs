// Stand-in for System.Data.OleDb on Mono (see OleDbConnection.cs): an Excel connection (Extended
// Properties naming "Excel", as the ACE provider's "Excel 12.0" does) reads its workbook with the
// ExcelDataReader package. Each worksheet is a table named by the sheet name and "$" (Sheet1$);
// [Sheet1$A1:F10] reads that range of the sheet, and [Sheet1$A2:C] the columns from row 2 down.
// With HDR=YES (the default) the first row of the range names the columns, otherwise they are
// F1, F2...; a column whose values are all numbers, dates or booleans gets that type, any other
// column is text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class ExcelTable
    {
        private static readonly Regex BracketedName = new Regex(@"\[([^\]]*\$[^\]]*)\]");
        private static readonly Regex CellReference = new Regex(@"^([A-Za-z]+)(\d*)$");

        public static List<string> SheetNames(string workbook)
        {
            return ReadSheets(workbook).Keys.Select(name => name + "$").ToList();
        }

        /// <summary>
        /// The sheet tables and ranges ([name$...]) that a statement names.
        /// </summary>
        public static IEnumerable<string> TablesNamedIn(string statement)
        {
            return BracketedName.Matches(statement).Cast<Match>().Select(match => match.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        public static void Load(SqliteConnection connection, string workbook, string tableName, bool hasHeader)
        {
            int dollar = tableName.LastIndexOf('$');
            string sheetName = tableName.Substring(0, dollar).Trim('\'');
            List<object[]> sheet;
            if (!ReadSheets(workbook).TryGetValue(sheetName, out sheet))
                throw new OleDbException("The Microsoft Access database engine could not find the object '" + tableName + "'.", null);

            int firstRow = 0, firstCol = 0, lastRow = int.MaxValue, lastCol = int.MaxValue;
            string range = tableName.Substring(dollar + 1);
            if (range.Length > 0)
            {
                string[] corners = range.Split(':');
                ParseCell(corners[0], ref firstRow, ref firstCol);
                if (corners.Length > 1)
                    ParseCell(corners[1], ref lastRow, ref lastCol);
            }

            List<object[]> rows = sheet.Skip(firstRow).Take(lastRow == int.MaxValue ? int.MaxValue : lastRow - firstRow + 1).ToList();
            int width = rows.Count == 0 ? 0 : rows.Max(row => row.Length);
            int columnCount = Math.Max(0, Math.Min(width, lastCol == int.MaxValue ? width : lastCol + 1) - firstCol);
            Func<object[], int, object> cell = (row, i) => firstCol + i < row.Length ? row[firstCol + i] : null;

            object[] header = hasHeader && rows.Count > 0 ? rows[0] : new object[0];
            List<object[]> records = rows.Skip(hasHeader ? 1 : 0).ToList();
            string[] names = new string[columnCount];
            string[] types = new string[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                object title = cell(header, i);
                names[i] = title == null || Convert.ToString(title, CultureInfo.InvariantCulture).Length == 0 ? "F" + (i + 1) : Convert.ToString(title, CultureInfo.InvariantCulture);
                List<object> values = records.Select(record => cell(record, i)).Where(value => value != null).ToList();
                types[i] = values.Count > 0 && values.All(value => value is double) ? "DOUBLE"
                    : values.Count > 0 && values.All(value => value is DateTime) ? "DATETIME"
                    : values.Count > 0 && values.All(value => value is bool) ? "BIT" : "TEXT";
            }

            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                using (SqliteCommand create = new SqliteCommand(string.Format("CREATE TABLE {0} ({1})", Quote(tableName),
                    string.Join(", ", names.Select((name, i) => Quote(name) + " " + types[i]))), connection, transaction))
                {
                    create.ExecuteNonQuery();
                }

                using (SqliteCommand insert = new SqliteCommand(string.Format("INSERT INTO {0} VALUES ({1})", Quote(tableName),
                    string.Join(", ", names.Select((name, i) => "@p" + i))), connection, transaction))
                {
                    for (int i = 0; i < columnCount; i++)
                        insert.Parameters.Add(new SqliteParameter("@p" + i));

                    foreach (object[] record in records)
                    {
                        for (int i = 0; i < columnCount; i++)
                        {
                            object value = cell(record, i);
                            insert.Parameters[i].Value = value == null ? DBNull.Value
                                : types[i] == "TEXT" ? Convert.ToString(value, CultureInfo.InvariantCulture) : value;
                        }
                        insert.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// The rows of each worksheet, by sheet name, as ExcelDataReader reads them.
        /// </summary>
        private static Dictionary<string, List<object[]>> ReadSheets(string workbook)
        {
            Dictionary<string, List<object[]>> sheets = new Dictionary<string, List<object[]>>(StringComparer.OrdinalIgnoreCase);
            using (FileStream stream = File.Open(workbook, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets[reader.Name] = rows;
                } while (reader.NextResult());
            }
            return sheets;
        }

        /// <summary>
        /// "B3" gives row 2 and column 1 (zero-based); a reference without a row ("F") sets only
        /// the column.
        /// </summary>
        private static void ParseCell(string reference, ref int row, ref int col)
        {
            Match match = CellReference.Match(reference.Trim());
            if (!match.Success)
                throw new OleDbException("'" + reference + "' is not a valid cell reference.", null);

            col = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (sum, letter) => sum * 26 + letter - 'A' + 1) - 1;
            if (match.Groups[2].Value.Length > 0)
                row = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) - 1;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
