/*
 * Registration rule that accepts any element, so a LayersConnector holding it registers every
 * element passed to RegisterXMLElement.
 */
using RSTranslator.src.Output.LayersConnector.Data;

namespace RSTranslator.src.Output.LayersConnector.Concretes.RegistrationRules
{
    /// <summary>
    /// registers everything element
    /// </summary>
    public class AllowEverythingRegistrationRule : BaseXMLElementRegistrationRule
    {
        public override bool NeedRegisterElement(XMLElementData elementData)
        {
            return true;
        }
    }
}
