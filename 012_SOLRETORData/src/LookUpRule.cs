namespace SOLRETOR.Data
{
    /// <summary>
    /// One look-up rule as the queries use it. The Raw values are the names as they appear in
    /// the data-source columns; the others are the names as used in the query text.
    /// </summary>
    public class LookUpRule
    {
        public string ColumnNameToAdd { get; set; }
        public string ColumnNameToAddRaw { get; set; }
        public string DataSourceBindingColumnName { get; set; }
        public string DataSourceBindingColumnNameRaw { get; set; }
        public string LookUpKey { get; set; }
        public string LookUpKeyRaw { get; set; }
        public string LookUpValue { get; set; }
        public string LookUpValueRaw { get; set; }
        public string LookUpSource { get; set; }
        public string SourceType { get; set; }
    }
}
