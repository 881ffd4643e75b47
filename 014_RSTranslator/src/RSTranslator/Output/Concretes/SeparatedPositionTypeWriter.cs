/*
 * Writes the rows of a query that names a separate destination to a CSV file beside its field map
 * document, returning each row id as text. With no destination it returns an empty list and leaves
 * the reader unread.
 */
using SOLRETOR.Business;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.LayersConnector.Data;
using MidaDor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace RSTranslator.Output.Concretes
{
    public class SeparatedPositionTypeWriter
    {
        public static List<string> Process(QueryInfo queryInfo, IDataReader dataReader, string idColumnName)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(queryInfo.SeparatedFileDestination))
                return result;

            DataTable dt = new DataTable();
            dt.Load(dataReader);

            // The id column is read as its text, whatever its type (a CSV row number is a Long).
            result = dt.Rows.OfType<DataRow>().Select(dr => dr[idColumnName].ToString()).ToList();

            dt.Columns.Remove(idColumnName);
            // First() throws on an empty field list; the first field's unique column is renamed so
            // the CSV header shows its plain name.
            string fieldName = queryInfo.FieldList.First().FieldName;
            string fieldNameUnique = queryInfo.FieldList.First().FieldNameUnique;

            dt.Columns[fieldNameUnique].ColumnName = fieldName;

            // A relative destination resolves against the field map file's folder; an absolute one
            // wins in Path.Combine.
            Uri uri = new Uri(queryInfo.FieldMapNode.BaseURI);
            string localPath = Path.GetDirectoryName(uri.LocalPath);
            RSCSVHelper.DataTableToCSV(dt, Path.Combine(localPath, queryInfo.SeparatedFileDestination), false, false, null);

            return result;
        }
    }
}
