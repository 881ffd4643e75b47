/*
 * Registration rule that accepts an element only when its Name equals the name given at
 * construction.
 */
using RSTranslator.src.Output.LayersConnector.Data;

namespace RSTranslator.src.Output.LayersConnector.Concretes.RegistrationRules
{
    /// <summary>
    /// registers element of name = elementName then NeedRegisterElement is called
    /// </summary>
    public class AllowByNameRegistrationRule : BaseXMLElementRegistrationRule
    {
        private string elementName;

        public AllowByNameRegistrationRule(string elementName)
        {
            this.elementName = elementName;
        }

        public override bool NeedRegisterElement(XMLElementData elementData)
        {
            // String equality here is ordinal and case-sensitive, so "Holding" does not match
            // "holding".
            return (elementData.Name == elementName);
        }
    }
}
