namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of input data source. The member names are the persisted string form, read and
    /// written by ConnectionParams.GetConnectionType and GetConnectionTypeName.
    /// </summary>
    public enum DBConnectionType
    {
        /// <summary>A CSV (text) file.</summary>
        CSV,
        /// <summary>A database reached through an OLE DB connection string.</summary>
        OLEDB
    }
}
