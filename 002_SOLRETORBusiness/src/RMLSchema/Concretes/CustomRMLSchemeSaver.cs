/*
 * Writes the position trees of an RMLSchemaData to an XML file. An RMLSchema root element holds
 * one positionType element per position. Each tree's nodes are stored flat with ParentID links,
 * and they are turned back into nested positionTypeEntity elements by recursive parent-to-child
 * lookups.
 */
using SOLRETOR.Business.LoadSave.RMLSchema;
using SOLRETOR.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLRETOR.Business.RMLSchema.Concretes
{
	public class CustomRMLSchemeSaver : BaseRMLSchemaSaver
    {
        #region Constants

        private const string POSITIONTYPE = "positionType";
        private const string POSITIONTYPEENTITY = "positionTypeEntity";
        private const string UNARYPOSITIONGROUPS = "unaryPositionGroups";
        private const string NAME = "name";
        private const string ISOBLIGATORY = "isObligatory";
        private const string ISUSEDFORMAPPING = "isUsedForMapping";
        private const string ISMULTIPLEINSTANCES = "isMultipleInstances";
        private const string ISREQUIREEXPANSION = "isRequireExpansion";
        private const string ISUNARY = "isUnary";
        private const string ISACTIVE = "isActive";
        private const string ITEMVALUE = "itemValue";
        private const string ITEMTYPE = "itemType";
        private const string PATH = "path";

        private const string RMLSCHEMA = "RMLSchema";
        #endregion




        public override void SaveRMLSchema(string configurationFileName, string rmlSchemaFileName, RMLSchemaData schema)
        {
            SaveRMLPositionsTree(rmlSchemaFileName, schema);
        }


        protected void SaveRMLPositionsTree(string rmlSchemaFileName, RMLSchemaData schemaData)
        {
            XmlDocument document = new XmlDocument();
            XmlElement rootXMLNode = document.CreateElement(RMLSCHEMA);
            rootXMLNode.SetAttribute(NAME, RMLSCHEMA);
            document.AppendChild(rootXMLNode);

            foreach (KeyValuePair<RMLPositionTreeRoot, List<RMLPositionTreeNode>> position in schemaData.PositionsTree.Positions)
            {
                // The positionType element is appended to the root before its descendants are
                // added; element order follows the enumeration order of the Positions dictionary.
                XmlElement positionXMLNode = document.CreateElement(POSITIONTYPE);
                SaveTreeRoot(position.Key, document, positionXMLNode);
                rootXMLNode.AppendChild(positionXMLNode);
                SaveTreeNodes(position.Value, document, positionXMLNode);
            }

            document.Save(rmlSchemaFileName);
        }


        /// <summary>
        /// The root flags are written as fixed "false" strings, whatever values the root node holds
        /// in the tree.
        /// </summary>
        private void SaveTreeRoot(RMLPositionTreeRoot root, XmlDocument document, XmlElement element)
        {
            Dictionary<string, string> attributesList = new Dictionary<string, string>();
            attributesList.Add(NAME, root.PositionName);
            attributesList.Add(ISOBLIGATORY, "false");
            attributesList.Add(ISUSEDFORMAPPING, "false");
            attributesList.Add(ISMULTIPLEINSTANCES, "false");
            attributesList.Add(ISREQUIREEXPANSION, "false");
            BuildAttributesListXMLNode(attributesList, element);
        }


        /// <summary>
        /// Example: nodes 0 (no parent), 1 and 3 (parent 0) and 2 (parent 1) give positionType
        /// containing entity 1 with entity 2 inside it, followed by entity 3; node 0 itself is not
        /// written as an entity.
        /// </summary>
        private void SaveTreeNodes(List<RMLPositionTreeNode> treeNodes, XmlDocument document, XmlElement positionNode)
        {
            // The parentless node stands for positionType itself, so its children become direct
            // children of positionType, whatever its ID.
            foreach (RMLPositionTreeNode parentItem in treeNodes.Where(item => treeNodes.Any(root => root.ParentID == null && root.ID == item.ParentID)).ToList())
            {
                SavePositionEntityRecursive(parentItem, document, positionNode, treeNodes);
            }
        }


        /// <summary>
        /// Writes one node as a positionTypeEntity element with five attributes, then recurses, in
        /// list order, into each node whose ParentID equals this node's ID, so nesting depth
        /// matches tree depth.
        /// </summary>
        private void SavePositionEntityRecursive(RMLPositionTreeNode parentItem, XmlDocument document, XmlElement parentPosNode, List<RMLPositionTreeNode> treeNodes)
        {
            XmlElement currentPosNode = document.CreateElement(POSITIONTYPEENTITY);
            Dictionary<string, string> attributesList = new Dictionary<string, string>();
            attributesList.Add(NAME, parentItem.NodeType);
            // bool.ToString writes "True" or "False", which the loader's bool.TryParse reads back
            // regardless of case.
            attributesList.Add(ISOBLIGATORY, parentItem.IsObligatory.ToString());
            attributesList.Add(ISUSEDFORMAPPING, parentItem.IsUsedForMapping.ToString());
            attributesList.Add(ISMULTIPLEINSTANCES, parentItem.IsMultipleInstances.ToString());
            attributesList.Add(ISREQUIREEXPANSION, parentItem.IsRequireExpansion.ToString());
            BuildAttributesListXMLNode(attributesList, currentPosNode);
            parentPosNode.AppendChild(currentPosNode);

            foreach (RMLPositionTreeNode ch in treeNodes.Where(item => item.ParentID == parentItem.ID).ToList())
            {
                SavePositionEntityRecursive(ch, document, currentPosNode, treeNodes); // recursive call
            }
        }
    }
}
