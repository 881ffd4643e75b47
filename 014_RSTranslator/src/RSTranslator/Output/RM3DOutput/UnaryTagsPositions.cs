/*
 * Says where unary tags are placed: nowhere, on this node, or on its child nodes.
 */
namespace RSTranslator.Output.RM3DOutput
{
    public enum UnaryTagsPositions
    {
        None = 0,
        ThisNode = 1,
        ChildNodes = 2
    }
}
