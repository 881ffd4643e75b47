using System;
using System.Data;
using RSTranslator.Utils;

namespace RSTranslator.Output
{
    /// <summary>
    /// Writes only records whose row id more than one rule matched, one CSV line per matching rule,
    /// each prefixed with the quoted rule name and the zero-based row number.
    /// </summary>
    internal class OverlappedDataFormatter : BaseProcessingDataFormatter
    {
        #region Constructor with parameters

        /// <summary>
        ///     Initializes an instance of the data formatter for the database tuples buffering and overlapped elements calculation.
        /// </summary>
        /// <param name="filename">Data file full path.</param>
        public OverlappedDataFormatter(string filename) : base(filename) { }

        #endregion

        /// <summary>
        /// Returns the count of overlapped database records, not the number of lines written; a
        /// record matched by three rules adds three lines but one to the count.
        /// </summary>
        public override int WriteQueryResult(IDataReader dataReader, int fieldCountToProcess,
           RowDescriptorContainer container, bool skipRowIDColumn)
        {
            int retCount = 0;

            int rowIDColumnIndex = this.GetColumnNameIndex(dataReader, ServiceColumnsHelper.Instance.RowIDColumnName);
            _writer.Write(ServiceColumnsHelper.Instance.RuleNameColumnName);
            _writer.Write(",");
            _writer.Write(ServiceColumnsHelper.Instance.OverlappedColumnRowNumberColumn);
            _writer.Write(",");

            // Without a row id column there is nothing to skip, so every field is in the header,
            // and no overlap can be found, so no rows follow it.
            if (rowIDColumnIndex == -1)
            {
                skipRowIDColumn = false;
            }

            // The header must follow the rule name and row number columns so the data columns line
            // up under it.
            this.WriteHeader(dataReader, fieldCountToProcess, rowIDColumnIndex, skipRowIDColumn);

            int rowIndex = 0;
            // The row number counts every row read, including those with no overlap, so it matches
            // the row's position in the query result.
            while (dataReader.Read())
            {
                // get the row id of the record
                string rowID = rowIDColumnIndex == -1 ? null : dataReader.GetValue(rowIDColumnIndex).ToString();

                // if reference count of the row id !> 1, we don't have overlap for particular database record
                if (rowID != null && container[rowID].Counter > 1)
                {
                    foreach (string record in container[rowID].RuleNames)
                    {
                        // put the rule name to the current line
                        _writer.Write(String.Format("\"{0}\",", record.Replace("\"", "\"\"")));
                        // put the row number of the current row to the current line
                        _writer.Write(String.Format("{0},", rowIndex.ToString()));

                        // write the row
                        for (int i = 0; i < fieldCountToProcess; i++)
                        {
                            // When the skipped row id column is the last field the last written field
                            // sits one position earlier; for 5 fields, commas stop after index 3
                            // instead of 4.
                            int lastItemPosition = skipRowIDColumn && rowIDColumnIndex == fieldCountToProcess - 1 ? fieldCountToProcess - 2 : fieldCountToProcess - 1;

                            if (skipRowIDColumn && i == rowIDColumnIndex)
                            {
                                // The skipped column gets no separator; the remaining fields
                                // stay comma-separated by their own separators.
                                continue;
                            }

                            string fieldValue = dataReader.GetValue(i).ToString();
                            // Values holding a quote, comma or line break are wrapped in quotes
                            // with inner quotes doubled; a value like a"b becomes "a""b".
                            if (fieldValue.Contains("\"") || fieldValue.Contains(",") || fieldValue.Contains("\r") ||
                                fieldValue.Contains("\n"))
                            {
                                fieldValue = String.Format("\"{0}\"", fieldValue.Replace("\"", "\"\""));
                            }

                            _writer.Write(fieldValue);

                            if (i < lastItemPosition)
                            {
                                _writer.Write(",");
                            }
                        }

                        // finish the current line
                        _writer.WriteLine();
                        _writer.Flush();
                    }
                    retCount++;
                }
                rowIndex++;
            }

            return retCount;
        }
    }
}
