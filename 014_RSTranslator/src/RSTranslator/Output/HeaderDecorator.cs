/*
 * Supplies the merged document's root element name and a tab prefixed to each copied line.
 */
namespace RSTranslator.Output
{
    class HeaderDecorator : IDocumentDecorator
    {
        public virtual string GetRootNodeTitle()
        {
            return "positionInformation"; 
        }

        public virtual string GetLinePrefix()
        {
            return "\t";
        }
    }
}
