/*
 * Loads the configuration file the same way as the custom loader, but builds a fixed position tree
 * in code: one "equity" position whose eight nodes are numbered 1 to 8 and linked by ParentID.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System.Collections.Generic;

namespace SOLRETOR.Business.RMLSchema.Concretes
{
	public class HardcodeRMLSchemeLoader : BaseRMLSchemaLoader
    {
        public override RMLSchemaData LoadRMLSchema(string configurationFileName, string rmlSchemaFileName)
        {
            RMLSchemaData schemaData = new RMLSchemaData();
            schemaData.RMLSchemaConfiguration = LoadRMLSchemaConfiguration(configurationFileName);

            RMLPositionTreeRoot root = new RMLPositionTreeRoot();
            root.PositionName = "equity";
            List<RMLPositionTreeNode> tree = new List<RMLPositionTreeNode>();
            // The list is added to the dictionary before it is filled; the nodes added below still
            // appear because the dictionary holds the same list object.
            schemaData.PositionsTree.Positions.Add(root, tree);

            // IDs start at 1 here, whereas CustomRMLSchemeLoader starts each tree at 0; node IDs
            // are unique only within this tree.
            int nID = 1;
            // Resulting shape: Equity(1) has children positionName(2), positionId(3),
            // equityName(4) and customBucketList(5); customBucket(6) sits under 5, and
            // customDimensionName(7) and customBucketValue(8) sit under 6.
            RMLPositionTreeNode rootNode = CreateNode(nID, null, "Equity", true, false, false, false);
            tree.Add(rootNode);
            nID += 1;


            RMLPositionTreeNode positionNameNode = CreateNode(nID, rootNode.ID, "positionName", true, true, false, false);
            tree.Add(positionNameNode);
            nID += 1;

            RMLPositionTreeNode positionIdNode = CreateNode(nID, rootNode.ID, "positionId", true, false, false, false);
            tree.Add(positionIdNode);
            nID += 1;

            RMLPositionTreeNode equityNameode = CreateNode(nID, rootNode.ID, "equityName", true, true, false, false);
            tree.Add(equityNameode);
            nID += 1;

            // After the name, the arguments are isObligatory, isUsedForMapping,
            // isMultipleInstances and isRequireExpansion, so this node is optional, not used for
            // mapping and requires expansion.
            RMLPositionTreeNode customBucketListNode = CreateNode(nID, rootNode.ID, "customBucketList", false, false, false, true);
            tree.Add(customBucketListNode);
            nID += 1;

            RMLPositionTreeNode customBucketNode = CreateNode(nID, customBucketListNode.ID, "customBucket", false, false, true, true);
            tree.Add(customBucketNode);
            nID += 1;

            RMLPositionTreeNode customBucketNameNode = CreateNode(nID, customBucketNode.ID, "customDimensionName", false, true, false, false);
            tree.Add(customBucketNameNode);
            nID += 1;

            RMLPositionTreeNode customBucketValueNode = CreateNode(nID, customBucketNode.ID, "customBucketValue", false, true, false, false);
            tree.Add(customBucketValueNode);
            nID += 1;

            return schemaData;
        }


        /// <summary>
        /// Sets only these seven properties; every other node property, such as ValidationLevel or
        /// RelativePositionForThisLevel, keeps its type default.
        /// </summary>
        private RMLPositionTreeNode CreateNode(int nodeID, int? nodeParentID, string nodeType, bool isObligatory, bool isUsedForMapping, bool isMultipleInstances, bool isRequireExpansion)
        {
            RMLPositionTreeNode node = new RMLPositionTreeNode()
            {
                ID = nodeID,
                ParentID = nodeParentID,
                NodeType = nodeType,
                IsObligatory = isObligatory,
                IsUsedForMapping = isUsedForMapping,
                IsMultipleInstances = isMultipleInstances,
                IsRequireExpansion = isRequireExpansion,
            };

            return node;
        }
    }
}
