/*
 * Immutable record pairing a column's ID and name with a source and a destination type name.
 */
namespace SOLRETOR.Business
{
    public class ColumnTypeDiscrepancyItem
    {
        public int ColumnID { get; private set; }
        public string ColumnName { get; private set; }
        public string SrcTypeName { get; private set; }
        public string DstTypeName { get; private set; }

        /// <summary>
        /// No argument is checked, so null names or any ID are stored exactly as given.
        /// </summary>
        public ColumnTypeDiscrepancyItem(int columnID, string columnName, string srcTypeName, string dstTypeName)
        {
            this.ColumnID = columnID;
            this.ColumnName = columnName;
            this.SrcTypeName = srcTypeName;
            this.DstTypeName = dstTypeName;
        }
    }
}
