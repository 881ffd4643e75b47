/*
 * Immutable record of one column whose type differs between a source and a destination: the
 * column's ID and name plus both type names, set only through the constructor.
 */
namespace SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers
{
    public class ColumnTypeDiscrepancyItem
    {
        public int ColumnID { get; private set; }
        public string ColumnName { get; private set; }
        public string SrcTypeName { get; private set; }
        public string DstTypeName { get; private set; }

        public ColumnTypeDiscrepancyItem(int columnID, string columnName, string srcTypeName, string dstTypeName)
        {
            ColumnID = columnID;
            ColumnName = columnName;
            SrcTypeName = srcTypeName;
            DstTypeName = dstTypeName;
        }
    }
}
