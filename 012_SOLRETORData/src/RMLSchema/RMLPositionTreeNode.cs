using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Data
{
    /// <summary>
    /// One node of a position type's tree in the RML schema. The root node of a position has no
    /// ParentID.
    /// </summary>
    public class RMLPositionTreeNode
    {
        public int ID { get; set; }
        public int? ParentID { get; set; }
        public string NodeType { get; set; }
        public string MappingTreeDisplayName { get; set; }
        public string Description { get; set; }
        public string TreeItemValue { get; set; }
        public string TreeItemType { get; set; }
        public string TestModeConstant { get; set; }
        public bool IsObligatory { get; set; }
        public bool IsUsedForMapping { get; set; }
        public bool IsMultipleInstances { get; set; }
        public bool IsRequireExpansion { get; set; }
        public bool IsUnary { get; set; }
        public bool IsInUnaryGroup { get; set; }
        public bool IsActive { get; set; }
        public bool IsRestricted { get; set; }
        public bool IsBelongToParent { get; set; }
        public bool IsApplyMappingToAll { get; set; }
        public bool IsVisible { get; set; }
        public bool HasDependencyRule { get; set; }
        public bool TalsaVelRecommended { get; set; }
        public ValidationLevelType ValidationLevel { get; set; }
        public int RelativePositionForThisLevel { get; set; }

        /// <summary>
        /// The display name from the schema, or the node type when the schema gives none.
        /// </summary>
        public string GetDisplayNameForMappingTree()
        {
            return string.IsNullOrEmpty(MappingTreeDisplayName) ? NodeType : MappingTreeDisplayName;
        }

        /// <summary>
        /// Pairs each node of one position's tree with its XSLT path, in list order. The path is
        /// built like a project's mapping tree path: node types joined by "/" from below the root
        /// down to the node, and the root's path is its own node type.
        /// </summary>
        public static IEnumerable<KeyValuePair<RMLPositionTreeNode, string>> BuildXSLTPathSchema(List<RMLPositionTreeNode> nodes)
        {
            foreach (RMLPositionTreeNode node in nodes)
            {
                string path = node.NodeType;
                RMLPositionTreeNode parent = node;

                while (parent.ParentID.HasValue)
                {
                    int parentID = parent.ParentID.Value;
                    parent = nodes.First(item => item.ID == parentID);
                    if (!parent.ParentID.HasValue)
                    {
                        break;
                    }

                    path = string.Format("{0}/{1}", parent.NodeType, path);
                }

                yield return new KeyValuePair<RMLPositionTreeNode, string>(node, path);
            }
        }
    }
}
