/*
 * Holds a node's name, key and value as three settable strings.
 */
namespace SOLRETOR.Business
{
    public class CustomBucketNodeDescripor
    {
        public string NameNode { get; set; }
        public string KeyNode { get; set; }
        public string ValueNode { get; set; }
    }
}
