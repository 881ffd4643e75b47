/*
 * Holds one XML-serializable mapping from an old position ID to its current ID for an internal
 * position type, all stored as attributes.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Data.SqlClient;

namespace SOLRETOR.Data
{
    [XmlRoot("RMLBackwardCompatibilityItem")]
    public class RMLBackwardCompatibilityItem
    {
        [XmlAttribute("InternalPositionType")]
        public string InternalPositionType { get; set; }
        /// <summary>
        /// A missing attribute leaves the ID at 0 after deserialization.
        /// </summary>
        [XmlAttribute("OldPositionID")]
        public int OldPositionID { get; set; }
        [XmlAttribute("CurrentPositionID")]
        public int CurrentPositionID { get; set; }

    }
}
