namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// How the rows of a position are processed. Stored as int in the ProcessingType column and
    /// read as int from the translator configuration.
    /// </summary>
    public enum ProcessingType
    {
        /// <summary>Unique processing: each row is processed once.</summary>
        Immediate = 0,
        Reporting = 1
    }
}
