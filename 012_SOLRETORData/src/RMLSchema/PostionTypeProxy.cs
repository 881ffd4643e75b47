using System.Collections.Generic;

namespace SOLRETOR.Data
{
    /// <summary>
    /// The position types of the last loaded RML schema configuration, by TypeID.
    /// </summary>
    public class PostionTypeProxy
    {
        private static readonly PostionTypeProxy instance = new PostionTypeProxy();

        private readonly Dictionary<int, PositionType> positionTypes = new Dictionary<int, PositionType>();

        private PostionTypeProxy()
        {
        }

        public static PostionTypeProxy Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Null when no loaded configuration has that TypeID.
        /// </summary>
        public PositionType GetPostionTypeByID(int typeID)
        {
            PositionType positionType;
            return positionTypes.TryGetValue(typeID, out positionType) ? positionType : null;
        }

        /// <summary>
        /// Adds the configuration's position types; a type already known keeps its instance.
        /// </summary>
        public void FillWithRMLSchemaConfiguration(List<RMLSchemaNameMappingItem> nameMappingItems)
        {
            foreach (RMLSchemaNameMappingItem item in nameMappingItems)
            {
                if (!positionTypes.ContainsKey(item.TypeID))
                {
                    positionTypes[item.TypeID] = new PositionType(item.TypeID, item.PositionName);
                }
            }
        }
    }
}
