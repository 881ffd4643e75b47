// Stand-in for System.Data.OleDb on Mono (see OleDbConnection.cs): loads one CSV file of a text
// connection's folder into a SQLite table named by the file name. The header row names the
// columns; the file's section of schema.ini in that folder, where there is one, gives the column
// names and Jet types (ColN=), the delimiter (Format=) and the date format (DateTimeFormat=).
// Without it every column is text. An empty field, or one that does not parse as its type, is NULL.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class CsvTable
    {
        private const string SCHEMA_INI_FILE_NAME = "schema.ini";
        private static readonly Regex ColumnSetting = new Regex("^Col(\\d+)\\s*=\\s*(?:\"([^\"]*)\"|(\\S+))\\s*(\\w*)", RegexOptions.IgnoreCase);
        private static readonly Regex DelimitedFormat = new Regex(@"^Delimited\((.)\)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The text extensions Jet's text driver opens by default that SOLRETOR uses (RSTranslator
        /// copies a CSV source to a .tmp file before reading it).
        /// </summary>
        public static bool IsTextFile(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            return extension == ".csv" || extension == ".txt" || extension == ".tmp";
        }

        public static void Load(SqliteConnection connection, string folder, string fileName)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<int, KeyValuePair<string, string>> columnSettings = new Dictionary<int, KeyValuePair<string, string>>();
            ReadSchemaIni(folder, fileName, settings, columnSettings);

            string setting;
            char delimiter = ',';
            if (settings.TryGetValue("Format", out setting))
            {
                Match delimited = DelimitedFormat.Match(setting);
                if (delimited.Success)
                    delimiter = delimited.Groups[1].Value[0];
                else if (setting.Equals("TabDelimited", StringComparison.OrdinalIgnoreCase))
                    delimiter = '\t';
            }
            bool hasHeader = !settings.TryGetValue("ColNameHeader", out setting) || !setting.Equals("False", StringComparison.OrdinalIgnoreCase);
            string dateFormat;
            settings.TryGetValue("DateTimeFormat", out dateFormat);

            // File.ReadAllText decodes the file as UTF-8 unless it has a byte order mark. Jet
            // instead reads ANSI text unless schema.ini sets CharacterSet.
            List<List<string>> records = Parse(File.ReadAllText(Path.Combine(folder, fileName)), delimiter);
            List<string> header = hasHeader && records.Count > 0 ? records[0] : new List<string>();
            int columnCount = Math.Max(records.Count > 0 ? records.Max(record => record.Count) : 0, columnSettings.Count);

            string[] names = new string[columnCount];
            string[] types = new string[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                KeyValuePair<string, string> column;
                bool described = columnSettings.TryGetValue(i + 1, out column);
                names[i] = described ? column.Key : i < header.Count && header[i].Length > 0 ? header[i] : "F" + (i + 1);
                types[i] = described ? SqliteType(column.Value) : "TEXT";
            }

            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                using (SqliteCommand create = new SqliteCommand(string.Format("CREATE TABLE {0} ({1})", Quote(fileName),
                    string.Join(", ", names.Select((name, i) => Quote(name) + " " + types[i]))), connection, transaction))
                {
                    create.ExecuteNonQuery();
                }

                using (SqliteCommand insert = new SqliteCommand(string.Format("INSERT INTO {0} VALUES ({1})", Quote(fileName),
                    string.Join(", ", names.Select((name, i) => "@p" + i))), connection, transaction))
                {
                    for (int i = 0; i < columnCount; i++)
                        insert.Parameters.Add(new SqliteParameter("@p" + i));

                    foreach (List<string> record in records.Skip(hasHeader ? 1 : 0))
                    {
                        for (int i = 0; i < columnCount; i++)
                            insert.Parameters[i].Value = ToValue(i < record.Count ? record[i] : string.Empty, types[i], dateFormat);
                        insert.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }

        private static void ReadSchemaIni(string folder, string fileName, Dictionary<string, string> settings, Dictionary<int, KeyValuePair<string, string>> columnSettings)
        {
            string schemaPath = Path.Combine(folder, SCHEMA_INI_FILE_NAME);
            if (!File.Exists(schemaPath))
                return;

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(schemaPath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = line.Substring(1, line.Length - 2).Trim().Equals(fileName, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                if (!inSection || line.IndexOf('=') < 0)
                    continue;

                Match column = ColumnSetting.Match(line);
                if (column.Success)
                {
                    string name = column.Groups[2].Success ? column.Groups[2].Value : column.Groups[3].Value;
                    columnSettings[int.Parse(column.Groups[1].Value, CultureInfo.InvariantCulture)] = new KeyValuePair<string, string>(name, column.Groups[4].Value);
                }
                else
                {
                    // Keys such as CharacterSet or MaxScanRows are stored here but never read,
                    // whereas Jet applies them.
                    settings[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Jet text types to the SQLite declared types that Mono.Data.Sqlite reads back as the same
        /// .NET types (Long is a 32-bit integer in Jet).
        /// </summary>
        private static string SqliteType(string jetType)
        {
            switch (jetType.ToLowerInvariant())
            {
                case "long":
                case "integer":
                    return "INT";
                case "short":
                case "byte":
                    return "SMALLINT";
                case "double":
                case "single":
                case "float":
                case "currency":
                case "decimal":
                    return "DOUBLE";
                case "bit":
                    return "BIT";
                case "datetime":
                case "date":
                    return "DATETIME";
                default:
                    return "TEXT";
            }
        }

        private static object ToValue(string text, string sqliteType, string dateFormat)
        {
            if (text.Length == 0)
                return DBNull.Value;

            CultureInfo invariant = CultureInfo.InvariantCulture;
            switch (sqliteType)
            {
                case "INT":
                case "SMALLINT":
                    long integer;
                    return long.TryParse(text.Trim(), NumberStyles.Integer, invariant, out integer) ? (object)integer : DBNull.Value;
                case "DOUBLE":
                    double number;
                    return double.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, invariant, out number) ? (object)number : DBNull.Value;
                case "BIT":
                    string flag = text.Trim();
                    return flag == "1" || flag == "-1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase) ? true
                        : flag == "0" || flag.Equals("false", StringComparison.OrdinalIgnoreCase) ? (object)false : DBNull.Value;
                case "DATETIME":
                    DateTime date;
                    bool parsed = string.IsNullOrEmpty(dateFormat)
                        ? DateTime.TryParse(text.Trim(), invariant, DateTimeStyles.None, out date)
                        : DateTime.TryParseExact(text.Trim(), dateFormat, invariant, DateTimeStyles.None, out date) || DateTime.TryParse(text.Trim(), invariant, DateTimeStyles.None, out date);
                    return parsed ? (object)date : DBNull.Value;
                default:
                    return text;
            }
        }

        /// <summary>
        /// Splits CSV text into records: quoted fields may hold the delimiter, line breaks and
        /// doubled quotes.
        /// </summary>
        private static List<List<string>> Parse(string text, char delimiter)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                    quoted = true;
                else if (c == delimiter)
                {
                    record.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    record.Add(field.ToString());
                    field.Clear();
                    if (record.Count > 1 || record[0].Length > 0)
                        records.Add(record);
                    record = new List<string>();
                }
                else
                    field.Append(c);
            }

            if (field.Length > 0 || record.Count > 0)
            {
                record.Add(field.ToString());
                records.Add(record);
            }

            return records;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
