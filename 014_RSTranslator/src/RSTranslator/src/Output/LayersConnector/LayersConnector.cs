using RSTranslator.src.Output.LayersConnector.Data;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace RSTranslator.src.Output.LayersConnector
{
    /// <summary>
    /// each new thread can't write own XMLElement data without any restrictions
    /// and destroy XML structure so we build this layes connector to resole this
    /// by a rules
    /// </summary>
    public class LayersConnector
    {
        private ConcurrentBag<XMLElementData> registeredXMLElements;
        public List<BaseXMLElementRegistrationRule> registrationRules;

        public LayersConnector()
        {
            registeredXMLElements = new ConcurrentBag<XMLElementData>();
            registrationRules = new List<BaseXMLElementRegistrationRule>();
        }

        public void AddRegistrationRule(BaseXMLElementRegistrationRule registrationRule)
        {
            registrationRules.Add(registrationRule);
        }

        /// <summary>
        /// The element is stored at most once, on the first rule that accepts it. With no rules
        /// registered, nothing is ever stored.
        /// </summary>
        public void RegisterXMLElement(XMLElementData elementData)
        {
            foreach (var regRule in registrationRules)
            {
                if (regRule.NeedRegisterElement(elementData))
                {
                    registeredXMLElements.Add(elementData);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches on name and formatted value, so equal raw values that format differently count
        /// as different elements.
        /// </summary>
        public bool IsXMLElementRegistered(string elementName, string elementValue)
        {
            return registeredXMLElements.Where(element => element.Name == elementName && element.ValueFormatted == elementValue).FirstOrDefault() != null;
        }
    }
}
