/*
 * Holds three independent settable strings, NameNode, KeyNode and ValueNode, with no validation or
 * defaults.
 */
using SOLRETOR.Common;

namespace SOLRETOR.Business.StateLayers
{
    public class CustomBucketNodeDescripor
    {
        public string NameNode { get; set; }
        public string KeyNode { get; set; }
        public string ValueNode { get; set; }
    }
}
