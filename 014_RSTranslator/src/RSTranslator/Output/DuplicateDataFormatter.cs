/*
 * Writes the header and then only those rows whose row id maps to a descriptor with Counter equal
 * to -1, returning how many rows were written.
 */
using System.Data;
using SOLRETOR.Data.Enums;
using RSTranslator.Utils;

namespace RSTranslator.Output
{
    /// <summary>
    /// enigne FOR PROCESSING Formats the DUPLICATE data based on the result set
    /// </summary>
    class DuplicateDataFormatter : TransferDataFormatter
    {

        public DuplicateDataFormatter(string filename)
            : base(filename)
        {
        }

        public override int WriteQueryResult(IDataReader dataReader, int fieldCountToProcess, RowDescriptorContainer container, bool skipRowIDColumn)
        {

            int idFieldIndex = GetColumnNameIndex(dataReader, ServiceColumnsHelper.Instance.RowIDColumnName);
       
            WriteHeader(dataReader, fieldCountToProcess, idFieldIndex, skipRowIDColumn);

            int recCnt = 0;
            while (dataReader.Read())
            {
                string id = dataReader.GetValue(idFieldIndex).ToString();
                // Only a Counter of -1 leads to output; every other row is read past and not
                // counted.
                if (container[id].Counter == -1)
                {
                    WriteLine(dataReader, fieldCountToProcess, idFieldIndex, skipRowIDColumn);
                    recCnt++;
                }
            }
            // Appends everything buffered so far to the file before the count is returned.
            _writer.Flush();
            return recCnt;
        }

        public override string GetFieldPresentationFormat(System.Type fieldType)
        {
            // The format wraps {0} in double quotes whatever fieldType is, so a value abc renders
            // as "abc".
            return @"""{0}""";
        }
    }
}
