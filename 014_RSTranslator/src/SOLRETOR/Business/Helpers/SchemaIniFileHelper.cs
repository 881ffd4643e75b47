/*
 * Creates, edits and deletes a schema.ini in a given directory that describes the column types of
 * a CSV file. CreateSchemaIniFile asks the nested resolver for column-name-to-type pairs, then
 * writes a section header, fixed format settings and one numbered ColN line per column.
 * ChangeTargeFiletInSchemaIniFile rewrites the header line, and
 * AddAdditionalFieldTypeIntoSchemaIniFile appends one more Long column after the last ColN line.
 * Both edits rely on the layout Create produces, with the header on the first line and the column
 * lines at the end.
 */
using SOLRETOR.Common.DataReader;
using RSTranslator.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace SOLRETOR.Business.Helpers
{
    public class SchemaIniFileHelper
    {
        /// <summary>
        /// Every method works on Path.Combine(directory, this name), so a directory holds at most
        /// one such schema.
        /// </summary>
        private static string SHEMA_INI_FILE_NAME = "schema.ini";

        public static void CreateSchemaIniFile(string directory, string csvFileName, DataReader dataReader, string tableName,
            Dictionary<string, string> sourceColumnTypes)
        {
            DataSourceColumnTypeResolver dataSourceColumnTypeResolver = new DataSourceColumnTypeResolver(dataReader, tableName, sourceColumnTypes);
            Dictionary<string, string> columnTypes = dataSourceColumnTypeResolver.GetColumnTypesDictionary();
            // When the resolver finds no columns, nothing is written, and any existing schema.ini
            // stays untouched.
            if (columnTypes.Count == 0)
            {
                return;
            }
            string schemaPath = Path.Combine(directory, SHEMA_INI_FILE_NAME);
            // FileMode.Create truncates an existing schema.ini rather than appending to it.
            using (FileStream fileStream = new FileStream(schemaPath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fileStream))
                {
                    sw.WriteLine("[" + csvFileName + "]");
                    sw.WriteLine("ColNameHeader=True");
                    sw.WriteLine("Format=CSVDelimited");
                    sw.WriteLine("MaxScanRows=0");
                    sw.WriteLine("DateTimeFormat=dd-MMM-yyyy");
                    int columnCount = columnTypes.Count;
                    List<string> columnNames = columnTypes.Keys.ToList();
                    // Numbering starts at 1 in dictionary key order, e.g. columns Id and Name give
                    // Col1="Id" and Col2="Name" lines.
                    for (int i = 0; i < columnCount; i++)
                    {
                        string columnName = columnNames[i];
                        string type = columnTypes[columnName];

                        sw.WriteLine(String.Format("Col{0}=\"{1}\" {2}", (i + 1), columnName, type));
                    }

                    sw.Close();
                }

                fileStream.Close();
            }
        }

        public static void RemoveSchemaIniFile(string directory)
        {
            string schemaPath = Path.Combine(directory, SHEMA_INI_FILE_NAME);
            if (File.Exists(schemaPath))
            {
                File.Delete(schemaPath);
            }
        }

        public static void ChangeTargeFiletInSchemaIniFile(string directory, string newTargetFile)
        {
            string schemaPath = Path.Combine(directory, SHEMA_INI_FILE_NAME);
            if (!File.Exists(schemaPath)) //file does not exist
            {
                return;
            }
            string[] allLines = File.ReadAllLines(schemaPath);
            // Assumes the first line is the section header; an empty file has no index 0 and
            // throws.
            allLines[0] = "[" + newTargetFile + "]";
            File.WriteAllLines(schemaPath, allLines);
        }

        public static void AddAdditionalFieldTypeIntoSchemaIniFile(string directory)
        {
            string schemaPath = Path.Combine(directory, SHEMA_INI_FILE_NAME);
            if (!File.Exists(schemaPath)) //file does not exist
            {
                return;
            }

            string[] allLines = File.ReadAllLines(schemaPath);

            // The appended number comes from the last line, so trailing lines other than ColN
            // entries are rejected by the check below.
            string lastLine = allLines[allLines.Length - 1];
            if (!lastLine.StartsWith("Col"))
            {
                throw new NotImplementedException("Shema.ini is not valid, location: " + directory);
            }

            int beginPos = "Col".Length;
            // Takes the digits between "Col" and "=": for Col3="Name" Text, IndexOf("=") is 4, so
            // the length is 1 and the result is "3". A line without "=" makes the length negative
            // and Substring throws.
            string lastIndex = lastLine.Substring(beginPos, lastLine.IndexOf("=") - beginPos);

            int index = 0;
            if (!Int32.TryParse(lastIndex, out index))
            {
                throw new NotImplementedException("Shema.ini is not valid, location: " + directory);
            }

            List<string> allLinesLists = allLines.ToList();
            // The new column gets the next number, e.g. Col4 after Col3, typed Long.
            allLinesLists.Add(String.Format("Col{0}={1} {2}", (index = index + 1), ServiceColumnsHelper.Instance.RowIDColumnName, "Long"));

            File.WriteAllLines(schemaPath, allLinesLists.ToArray());
        }

        /// <summary>
        /// Produces the column-to-type map for the schema, converting each type name with
        /// OleDBTypeConversionHelper.
        /// </summary>
        private class DataSourceColumnTypeResolver
        {
            private DataReader dataReader;
            private string tableName;
            private Dictionary<string, string> sourceColumnTypesDic;

            public DataSourceColumnTypeResolver(DataReader dataReader, string tableName, Dictionary<string, string> sourceColumnTypes)
            {
                this.dataReader = dataReader;
                this.tableName = tableName;
                this.sourceColumnTypesDic = sourceColumnTypes;
            }

            public Dictionary<string, string> GetColumnTypesDictionary()
            {
                Dictionary<string, string> notOleDbColumnTypes = new Dictionary<string, string>();
                // The reader is opened on every call, but only the non-OleDB branch reads its
                // field names and types.
                using (IDataReader iDataReader = dataReader.ExecuteReader(tableName, String.Empty, String.Empty))
                {
                    // For an OleDB source, the columns come only from the caller's type map; a
                    // null or empty map yields an empty result.
                    if (dataReader is OleDBDataReader)
                    {
                        if (this.sourceColumnTypesDic == null || this.sourceColumnTypesDic.Count == 0)
                        {
                            return notOleDbColumnTypes;
                        }
                        foreach (var columnName in this.sourceColumnTypesDic.Keys)
                        {
                            string dataTypeName = this.sourceColumnTypesDic[columnName];
                            notOleDbColumnTypes[columnName] = OleDBTypeConversionHelper.ConvertOleDBTypeToMSJetType(dataTypeName);
                        }
                    }
                    else
                    {
                        int fieldCount = iDataReader.FieldCount;
                        for (int i = 0; i < fieldCount; i++)
                        {
                            String columnName = iDataReader.GetName(i);
                            string dataTypeName = null;
                            // A caller-supplied type overrides the type the reader reports for the
                            // same column name.
                            if (this.sourceColumnTypesDic != null && this.sourceColumnTypesDic.ContainsKey(columnName))
                            {
                                dataTypeName = this.sourceColumnTypesDic[columnName];
                            }
                            else
                            {
                                dataTypeName = iDataReader.GetDataTypeName(i);
                            }
                            // If the reader reports the same name twice, the later column's type
                            // wins.
                            notOleDbColumnTypes[columnName] = OleDBTypeConversionHelper.ConvertOleDBTypeToMSJetType(dataTypeName);
                        }
                    }
                }

                return notOleDbColumnTypes;
            }
        }
    }
}
