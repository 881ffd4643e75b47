/*
 * Supplies a document's root node title and the prefix used for each line.
 */
namespace RSTranslator.Output
{
    interface IDocumentDecorator
    {
        string GetRootNodeTitle();
        string GetLinePrefix();
    }
}
