using System;
using System.Collections.Generic;
using System.Data;
using RSTranslator.Utils;

namespace RSTranslator.Output
{
    /// <summary>
    /// This class formats the result set as CSV
    /// </summary>
    class TransferDataFormatter : BaseProcessingDataFormatter
    {
        public TransferDataFormatter(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Writes every row from the reader after the header and returns the number of rows
        /// written.
        /// </summary>
        public override int WriteQueryResult(IDataReader dataReader, int fieldCount, RowDescriptorContainer container, bool skipRowIDColumn)
        {
            //write all records to the output file
            int recCnt = 0;

            int idFieldIndex = GetColumnNameIndex(dataReader, ServiceColumnsHelper.Instance.RowIDColumnName);
    
            //write the headers based on the query fields
            WriteHeader(dataReader, fieldCount, idFieldIndex, skipRowIDColumn);
             
            while (dataReader.Read())
            {
                WriteLine(dataReader, fieldCount, idFieldIndex, skipRowIDColumn);
                recCnt++;
            }
            _writer.Flush();

            return recCnt;
        }

        /// <summary>
        /// A hook for subclasses to override the presentation format for data cells.
        /// In the base implementation this is generic (no quotes, no parenthesis)
        /// </summary>
        /// <param name="fieldType">the type of the columns being formatted in the current invokation</param>
        /// <returns></returns>
        public virtual string GetFieldPresentationFormat(Type fieldType)
        {
            // Only strings are quoted in this class. Numbers and dates are written bare.
            if (fieldType == typeof(string))
                return @"""{0}""";
            else
                return "{0}";
        }

        protected void WriteLine(IDataReader dataReader, int fieldCountToProcess, int idFieldIndex, bool skipRowIDColumn)
        {
            // Without an ID column nothing can be skipped, so all fields are written. The header
            // uses the same -1 index.
            if (idFieldIndex == -1)
            {
                skipRowIDColumn = false;
            }

            var stringBuilder = new List<string>();

            var rowValues = new Object[fieldCountToProcess];
            dataReader.GetValues(rowValues);
            for (int fieldIndex = 0; fieldIndex < fieldCountToProcess; fieldIndex++)
            {
                int maxIndex = skipRowIDColumn ? fieldCountToProcess - 2 : fieldCountToProcess - 1;
                if (skipRowIDColumn && fieldIndex == idFieldIndex)
                {
                    continue;
                }
                int outputIndex = (skipRowIDColumn && fieldIndex > idFieldIndex) ? fieldIndex - 1 : fieldIndex;
                var value = rowValues[fieldIndex].ToString();
                // Embedded quotes are doubled before formatting, so a"b becomes "a""b" in the
                // output.
                value = string.Format(GetFieldPresentationFormat(dataReader.GetFieldType(fieldIndex)), value.Replace(@"""", @""""""));
                if (outputIndex < maxIndex)
                    stringBuilder.Add(string.Format("{0},", value));
                else
                    stringBuilder.Add(value);
            }
            _writer.WriteLine(string.Join("", stringBuilder));
        }
    }
}
