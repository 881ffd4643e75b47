using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SOLRETOR.Data
{
    /// <summary>
    /// The configuration of an RML schema, read and written with XmlSerializer: one name mapping
    /// item per position type, keyed by TypeID.
    /// </summary>
    [XmlRoot("RMLSchemaConfiguration")]
    public class RMLSchemaConfiguration
    {
        public RMLSchemaConfiguration()
        {
            NameMappingItemList = new List<RMLSchemaNameMappingItem>();
        }

        [XmlArray("NameMappingItemList")]
        [XmlArrayItem("NameMappingItem")]
        public List<RMLSchemaNameMappingItem> NameMappingItemList { get; set; }

        /// <summary>
        /// The position's name in the RML schema tree.
        /// </summary>
        public string GetPositionName(PositionType positionType)
        {
            return GetItem(positionType).PositionName;
        }

        public string GetPositionDisplayName(PositionType positionType)
        {
            return GetItem(positionType).DisplayedPositionName;
        }

        public string GetOutputPositionName(PositionType positionType)
        {
            return GetItem(positionType).OutputPositionName;
        }

        public string GetInternalOutputPositionName(PositionType positionType)
        {
            return GetItem(positionType).InternalOutputPositionName;
        }

        public string GetTechnicalNotesLink(PositionType positionType)
        {
            return GetItem(positionType).TechnicalNotesLink;
        }

        public bool IsPositionSeparated(PositionType positionType)
        {
            return GetItem(positionType).IsSeparated;
        }

        public IEnumerable<RMLSchemaNameMappingItem> GetAvailablePositionsAlphabetically()
        {
            return NameMappingItemList.OrderBy(item => item.DisplayedPositionName);
        }

        private RMLSchemaNameMappingItem GetItem(PositionType positionType)
        {
            return NameMappingItemList.First(item => item.TypeID == positionType.TypeID);
        }
    }

    /// <summary>
    /// The names of one position type: in the schema tree, on screen and in the output.
    /// </summary>
    public class RMLSchemaNameMappingItem
    {
        [XmlAttribute]
        public int TypeID { get; set; }

        [XmlAttribute]
        public string PositionName { get; set; }

        [XmlAttribute]
        public string DisplayedPositionName { get; set; }

        [XmlAttribute]
        public string OutputPositionName { get; set; }

        [XmlAttribute]
        public string InternalOutputPositionName { get; set; }

        [XmlAttribute]
        public string TechnicalNotesLink { get; set; }

        [XmlAttribute]
        public bool IsSeparated { get; set; }
    }
}
