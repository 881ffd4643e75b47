namespace SOLRETOR.Data
{
    /// <summary>
    /// The key of one position type's tree in the RML schema.
    /// </summary>
    public class RMLPositionTreeRoot
    {
        public string PositionName { get; set; }
    }
}
