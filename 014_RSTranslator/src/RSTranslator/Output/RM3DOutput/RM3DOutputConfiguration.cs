/*
 * Deserializes an XML document into instrument types, each pairing a position name from its name
 * attribute with a list of configuration items; callers then look up one type by position name,
 * and the first case-insensitive match wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RSTranslator.Output.RM3DOutput
{
    [XmlRoot]
    public class RM3DOutputConfiguration
    {
        [XmlArrayItem("InstrumentType")]
        public List<RM3DOutputConfigurationInstrumentType> InstrumentTypes { get; set; }

        /// <summary>
        /// Case-insensitive match by position name; returns null when none matches.
        /// </summary>
        public RM3DOutputConfigurationInstrumentType GetInstrumentTypeByPositionName(string positionName)
        {
            // Throws if InstrumentTypes, the argument or any checked PositionName is null.
            return
                this.InstrumentTypes.Where(
                    instrumentType => instrumentType.PositionName.ToLower() == positionName.ToLower()).FirstOrDefault();
        }
    }

    public class RM3DOutputConfigurationInstrumentType
    {
        [XmlArrayItem("ConfigurationItem")]
        public List<RM3DOutputConfigurationItem> Configuration { get; set; }

        [XmlAttribute("name")]
        public string PositionName { get; set; }
    }
}
