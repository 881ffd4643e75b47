namespace SOLRETOR.Common.DataReader
{
    /// <summary>
    /// A data reader over an OLE DB source; schema.ini column types for it come from the map's
    /// column types only.
    /// </summary>
    public class OleDBDataReader : DataReader
    {
    }
}
