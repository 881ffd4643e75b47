namespace SOLRETOR.Data
{
    /// <summary>
    /// A position type of the RML schema configuration: its TypeID and its name in the schema tree.
    /// </summary>
    public class PositionType
    {
        public PositionType(int typeID, string typeName)
        {
            TypeID = typeID;
            TypeName = typeName;
        }

        public int TypeID { get; private set; }

        public string TypeName { get; private set; }

        public override string ToString()
        {
            return TypeName;
        }
    }
}
