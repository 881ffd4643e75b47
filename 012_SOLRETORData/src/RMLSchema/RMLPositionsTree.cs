using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Data
{
    /// <summary>
    /// The node trees of all position types of an RML schema, by position. Position names match
    /// case-insensitively.
    /// </summary>
    public class RMLPositionsTree
    {
        public RMLPositionsTree()
        {
            Positions = new Dictionary<RMLPositionTreeRoot, List<RMLPositionTreeNode>>();
        }

        public Dictionary<RMLPositionTreeRoot, List<RMLPositionTreeNode>> Positions { get; private set; }

        /// <summary>
        /// The nodes of the named position, or null when the schema has no such position.
        /// </summary>
        public List<RMLPositionTreeNode> GetPositionsListByPositionName(string positionName)
        {
            return Positions.Where(item => string.Equals(item.Key.PositionName, positionName, StringComparison.OrdinalIgnoreCase))
                .Select(item => item.Value).FirstOrDefault();
        }

        /// <summary>
        /// The first node of the named position with the given node type, or null.
        /// </summary>
        public RMLPositionTreeNode GetNodeDescriptionByTypeIDAndNodeName(string typeName, string nodeName)
        {
            List<RMLPositionTreeNode> nodes = GetPositionsListByPositionName(typeName);
            return nodes == null ? null : nodes.FirstOrDefault(node => node.NodeType == nodeName);
        }
    }
}
