/*
 * Decodes a three-element integer array into a license tier, a list of allowed LicenseSet flags
 * and a list of allowed utility flags. It also round-trips the result through XML text.
 * SerializeToString writes the three public properties, and DeserializeFromString rebuilds them
 * using the parameterless constructor that XmlSerializer requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace SOLRETOR.LicenseManager.QLM
{
    /// <summary>
    /// Container for response from License Server
    /// </summary>
    public class QLMResponse
    {
        public LicenseTier AllowedLicenseTier { get; set; }
        public List<LicenseSet> AllowedRMLModes { get; set; }
        public List<UtitilitiesLicenseType> AllowedUtilities { get; set; }

        private static readonly int TIER_GROUP_RESPONSE_INDEX = 0;
        private static readonly int TRANSLATOR_MODE_RESPONSE_INDEX = 1;
        private static readonly int UTILITIES_MODE_RESPONSE_INDEX = 2;

        public QLMResponse()
        {
            AllowedUtilities = new List<UtitilitiesLicenseType>();
            AllowedRMLModes = new List<LicenseSet>();
        }
        public QLMResponse(int[] rawResponse)
        {
            AllowedUtilities = new List<UtitilitiesLicenseType>();
            AllowedRMLModes = new List<LicenseSet>();

            // This is a direct cast with no range check, so an undefined number becomes an
            // undefined LicenseTier. The array needs at least three elements, or the indexing
            // throws IndexOutOfRangeException.
            AllowedLicenseTier = (LicenseTier)rawResponse[TIER_GROUP_RESPONSE_INDEX];

            LicenseSet rmlModes = (LicenseSet)rawResponse[TRANSLATOR_MODE_RESPONSE_INDEX];
            foreach (LicenseSet mode in
                     Enum.GetValues(typeof(LicenseSet)).OfType<LicenseSet>().ToList())
            {
                // HasFlag checks (mask & mode) == mode, so a zero-valued member always passes. For
                // example, mask 5 adds the members valued 1 and 4, plus any member valued 0.
                if (rmlModes.HasFlag(mode))
                    AllowedRMLModes.Add(mode);
            }

            UtitilitiesLicenseType utilities = (UtitilitiesLicenseType)rawResponse[UTILITIES_MODE_RESPONSE_INDEX];

            var utilitiesValues = Enum.GetValues(typeof(UtitilitiesLicenseType)).
                                       OfType<UtitilitiesLicenseType>().ToList();

            // If every bit of All is present, each defined utility except All itself is granted,
            // and per-flag matching is skipped.
            if (utilities.HasFlag(UtitilitiesLicenseType.All))
            {
                utilitiesValues.ForEach(o => this.AllowedUtilities.Add(o));
                this.AllowedUtilities.Remove(UtitilitiesLicenseType.All);

                return;
            }

            foreach (UtitilitiesLicenseType mode in utilitiesValues)
            {
                if (utilities.HasFlag(mode))
                    this.AllowedUtilities.Add(mode);
            }
        }

        /// <summary>
        /// Serializes to string.
        /// </summary>
        /// <returns></returns>
        public string SerializeToString()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(QLMResponse));
            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes from string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static QLMResponse DeserializeFromString(string text)
        {
            // Null or empty text yields null instead of throwing, while malformed XML makes
            // Deserialize throw InvalidOperationException.
            if (string.IsNullOrEmpty(text)) return null;

            XmlSerializer ser = new XmlSerializer(typeof(QLMResponse));
            XmlReaderSettings settings = new XmlReaderSettings();
            using (StringReader textReader = new StringReader(text))
            {
                using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                {
                    return (QLMResponse)ser.Deserialize(xmlReader);
                }
            }
        }
    }
}
