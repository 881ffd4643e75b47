using System.Data;
using SOLRETOR.Data.Enums;
using RSTranslator.Utils;

namespace RSTranslator.Output
{
    /// <summary>
    /// This is the base class for CSV or other plain text based formatters
    /// FOR PROCESSING USE enigne\This class provides low level functions to navigate (the internal result set) and
    ///  write data to a file container (incapsulates the "container readiness" details)
    /// The subclasses must implement formatting specific to the target format
    /// </summary>
    abstract class BaseProcessingDataFormatter
    {
        /// <summary>
        /// Rows are buffered in memory and written to the file in chunks of about 1 MB.
        /// </summary>
        protected BufferedFileStreamWriter _writer;

        public BaseProcessingDataFormatter(string filename)
        {
            // The constructor ensures the target path exists and removes any earlier file through
            // the buffered writer.
            PathHelper.EnsurePathExists(filename);
            _writer = new BufferedFileStreamWriter(filename, 1024*1024);
        }

        public abstract int WriteQueryResult (IDataReader dataReader, int fieldCount, RowDescriptorContainer container, bool skipRowIDColumn);

        public void Close()
        {
            _writer.Flush();
            _writer.Close();
        }

        protected void WriteHeader(IDataReader dataReader, int fieldCountToProcess, int idFieldIndex, bool skipRowIDColumn)
        {
            for (int fieldIndex = 0; fieldIndex < fieldCountToProcess; fieldIndex++)
            {
                // maxIndex is the last index that is followed by a comma. With 4 fields and the ID
                // column skipped it is 2, so the 3 remaining columns take 2 commas.
                int maxIndex = skipRowIDColumn ? fieldCountToProcess - 2 : fieldCountToProcess - 1;
                // The ID column is left out and adds no comma; the columns after it move down by one.
                // This keeps the header aligned with WriteLine.
                if (skipRowIDColumn && fieldIndex == idFieldIndex)
                {
                    continue;
                }
                int outputIndex = (skipRowIDColumn && fieldIndex > idFieldIndex) ? fieldIndex - 1 : fieldIndex;
                _writer.Write(dataReader.GetName(fieldIndex));
                //on the rightmost field don't add a comma
                if (outputIndex < maxIndex)
                    _writer.Write(",");
            }

            _writer.WriteLine();
        }

        protected int GetColumnNameIndex(IDataReader dataReader, string columnName)
        {
            int res = -1;
            string colName = columnName.Trim();
            // Brackets are stripped only when both are present, so [RowID] matches a column named
            // RowID.
            if (colName.StartsWith("[") && colName.EndsWith("]"))
            {
                colName = colName.Trim(new [] { '[', ']' });
            }
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                if (dataReader.GetName(i) == colName)
                {
                    res = i;
                    break;
                }
            }

            // Returns -1 when no column matches.
            return res;
        }
    }
}
