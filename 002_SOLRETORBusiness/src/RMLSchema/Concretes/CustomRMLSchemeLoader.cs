/*
 * Builds RMLSchemaData from two XML files. The configuration is deserialized through the base
 * class. The top-level elements of the schema document are then dispatched by name to builders for
 * position trees, unary position groups, apply-to-all mapping rules and dependency rules. Each
 * positionType element becomes a flat list of tree nodes linked by ID and ParentID and numbered in
 * document order through the shared currentNodeID field, which is reset for each position type.
 * After the trees are built, the configuration's name-mapping items are passed to
 * PostionTypeProxy.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.Xml;

namespace SOLRETOR.Business.RMLSchema.Concretes
{
	public class CustomRMLSchemeLoader : BaseRMLSchemaLoader
    {
        #region Constants

        /// <summary>
        /// Attribute and element names looked up in the schema file; element names are compared
        /// case-insensitively, and attribute names are matched exactly.
        /// </summary>
        private const string CONFIGURATIONVERSION = "configurationVersion";
        private const string POSITIONTYPE = "positionType";
        private const string UNARYPOSITIONGROUPS = "unaryPositionGroups";
        private const string POSITIONTYPEROOT = "type";
        private const string NAME = "name";
        private const string MAPPINGTREEDISPLAYNAME = "mappingTreeDisplayName";
        private const string ISOBLIGATORY = "isObligatory";
        private const bool ISOBLIGATORY_DEFAULT_VALUE = false;
        private const string ISUSEDFORMAPPING = "isUsedForMapping";
        private const bool ISUSEDFORMAPPING_DEFAULT_VALUE = true;
        private const string ISMULTIPLEINSTANCES = "isMultipleInstances";
        private const bool ISMULTIPLEINSTANCES_DEFAULT_VALUE = false;
        private const string ISREQUIREEXPANSION = "isRequireExpansion";
        private const string ISUNARY = "isUnary";
        private const string ISRESTRICTED = "isRestricted";
        private const string ISACTIVE = "isActive";
        private const string ITEMVALUE = "itemValue";
        private const string ITEMTYPE = "itemType";
        private const string PATH = "path";
        private const string ISBELONGTOPARENT = "isBelongToParent";
        private const string ISAPPLYMAPPINGTOALL = "isApplyMappingToAll";
        private const string APPLYMAPPINGTOALLTYPE = "applyMappingToAllType";
        private const string APPLYMAPPINGTOALLRULESLIST = "applyMappingToAllRulesList";
        private const string PATHTOVALUE = "pathToValue";
        private const string ISVISIBLE = "isVisible";
        private const string ISRECOMMENDED = "isRecommended";
        private const string SOURCEPATH = "sourcePath";
        private const string STATE = "state";
        private const string TARGETPATH = "targetPath";
        private const string TYPE = "type";
        private const string VALUE = "value";
        private const string TAGDEPENDENCYRULES = "TagDependencyRules";
        private const string HASDEPENDENCYRULE = "hasDependencyRule";
        private const string VALIDATIONLEVEL = "validationLevel";
        private const string DESCRIPTION = "Description";
        private const string TESTMODECONSTANT = "TestModeConstant";


        #endregion



        /// <summary>
        /// Next ID to hand out within the position tree being built; CreatePositionTree resets it
        /// to 0, and it is incremented once per node in pre-order.
        /// </summary>
        private int currentNodeID;



        public override RMLSchemaData LoadRMLSchema(string configurationFileName, string rmlSchemaFileName)
        {
            RMLSchemaData schemaData = new RMLSchemaData();
            // The configuration must be loaded before the proxy call below reads its
            // NameMappingItemList; if the load fails, the exception propagates and nothing is
            // returned.
            schemaData.RMLSchemaConfiguration = LoadRMLSchemaConfiguration(configurationFileName);
            BuildRMLPositionsTree(rmlSchemaFileName, schemaData);

            PostionTypeProxy.Instance.FillWithRMLSchemaConfiguration(schemaData.RMLSchemaConfiguration.NameMappingItemList);

            return schemaData;
        }


        protected void BuildRMLPositionsTree(string rmlSchemaFileName, RMLSchemaData schemaData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // XmlDocument.Load throws on a missing file or malformed XML, so no partial schema is
            // returned.
            xmlDoc.Load(rmlSchemaFileName);

            // Walks the children of the document's first node; elements whose names match none of
            // the five branches below are ignored.
            foreach (XmlNode element in xmlDoc.FirstChild.ChildNodes)
            {
                // Only a configurationVersion element with content is read; an empty one leaves
                // ConfigurationVersion at whatever value it already had.
                if (element.Name.ToLower() == CONFIGURATIONVERSION.ToLower() && element.HasChildNodes)
                {
                    int version = 0;
                    // TryParse sets version to 0 when the text is not an integer, so "v2" gives 0.
                    int.TryParse(element.FirstChild.Value, out version);
                    schemaData.ConfigurationVersion = version;
                }
                else if (element.Name.ToLower() == POSITIONTYPE.ToLower())
                {
                    // The root and its tree are both built from the same positionType element; the
                    // root keeps only its type attribute, as PositionName.
                    RMLPositionTreeRoot root = CreatePositionTreeRoot(element);
                    List<RMLPositionTreeNode> tree = CreatePositionTree(element);

                    schemaData.PositionsTree.Positions.Add(root, tree);
                }
                else if (element.Name.ToLower() == UNARYPOSITIONGROUPS.ToLower())
                {
                    BuildPositionGroupsForPositionType(element, schemaData);
                }
                else if (element.Name.ToLower() == APPLYMAPPINGTOALLRULESLIST.ToLower())
                {
                    BuildApplyToAllMappingRulesForPositionType(element, schemaData);
                }
                else if (element.Name.ToLower() == TAGDEPENDENCYRULES.ToLower())
                {
                    BuildDependencyRulesForPositionType(element, schemaData);
                }
            }        
        }


        protected RMLPositionTreeRoot CreatePositionTreeRoot(XmlNode rootNode)
        {
            RMLPositionTreeRoot root = new RMLPositionTreeRoot();
            Dictionary<string, string> valuesList = BuildXMLNodeAttributesList(rootNode);
            // A positionType element without a type attribute throws KeyNotFoundException here.
            root.PositionName = valuesList[POSITIONTYPEROOT];

            return root;
        }


        protected List<RMLPositionTreeNode> CreatePositionTree(XmlNode elements)
        {
            // IDs restart at 0 for each position type, so they are unique only within one tree,
            // not across the schema.
            currentNodeID = 0;

            List<RMLPositionTreeNode> tree = new List<RMLPositionTreeNode>();
            int relativePositionOnThisLevel = 0;
            // The positionType element itself becomes the first node of the tree, with ID 0 and no
            // parent.
            AddChildNodes(elements, tree, null, relativePositionOnThisLevel);

            return tree;
        }


        /// <summary>
        /// Pre-order walk: a node is added and numbered before its children, and each child gets
        /// its index among its siblings. For example, a positionType with children A (holding A1)
        /// and B yields IDs 0 for the root, 1 for A at position 0, 2 for A1 at position 0 and 3 for
        /// B at position 1.
        /// </summary>
        private void AddChildNodes(XmlNode node, List<RMLPositionTreeNode> tree, RMLPositionTreeNode parentTreeNode, int relativePositionOnThisLevel)
        {
            RMLPositionTreeNode treeNode = AddChildNode(node, parentTreeNode, relativePositionOnThisLevel);
            tree.Add(treeNode);

            // The increment comes after AddChildNode has read currentNodeID and before recursion,
            // so children always get higher IDs than their parent.
            currentNodeID++;

            if (node.HasChildNodes == false)
            {
                return;
            }

            // Sibling numbering restarts for this node's children; the caller's count is
            // unaffected because the parameter is passed by value.
            relativePositionOnThisLevel = 0;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                AddChildNodes(childNode, tree, treeNode, relativePositionOnThisLevel);

                relativePositionOnThisLevel++;
            }
        }


        private RMLPositionTreeNode AddChildNode(XmlNode node, RMLPositionTreeNode parentTreeNode, int relativePositionOnThisLevel)
        {
            // Only the root is passed without a parent tree node, so a null ParentID marks the
            // tree root.
            int? nodeParentID = (parentTreeNode == null ? (int?)null : parentTreeNode.ID);
            Dictionary<string, string> valuesList = BuildXMLNodeAttributesList(node);
            // The root's NodeType comes from its type attribute and every other node's from its
            // name attribute; if that attribute is missing, NodeType is empty.
            string nodeTypeLabel = nodeParentID.HasValue? NAME : POSITIONTYPEROOT;

            // Each flag falls back to its default when the attribute is missing or unparsable.
            // Most flags default to false, but IsUsedForMapping and IsVisible default to true.
            // ValidationLevel is NotApplicable unless isObligatory parses as true, in which case
            // it comes from the validationLevel attribute or else is Required.
            RMLPositionTreeNode treeNode = new RMLPositionTreeNode()
            {
                ID = currentNodeID,
                ParentID = nodeParentID,
                NodeType = GetValue(valuesList, nodeTypeLabel, string.Empty),
                MappingTreeDisplayName = GetValue(valuesList, MAPPINGTREEDISPLAYNAME, string.Empty),
                IsObligatory = GetValue(valuesList, ISOBLIGATORY, ISOBLIGATORY_DEFAULT_VALUE),
                IsUsedForMapping = GetValue(valuesList, ISUSEDFORMAPPING, ISUSEDFORMAPPING_DEFAULT_VALUE),
                IsMultipleInstances = GetValue(valuesList, ISMULTIPLEINSTANCES, ISMULTIPLEINSTANCES_DEFAULT_VALUE),
                IsRequireExpansion = GetValue(valuesList, ISREQUIREEXPANSION, false),
                IsUnary = GetValue(valuesList, ISUNARY, false),
                IsActive = GetValue(valuesList, ISACTIVE, false),
                IsRestricted = GetValue(valuesList, ISRESTRICTED, false),
                Description = GetValue(valuesList, DESCRIPTION, string.Empty),
                TreeItemValue = GetValue(valuesList, ITEMVALUE, string.Empty),
                TreeItemType = GetValue(valuesList, ITEMTYPE, string.Empty),
                IsBelongToParent = GetValue(valuesList, ISBELONGTOPARENT, false),
                IsApplyMappingToAll = GetValue(valuesList, ISAPPLYMAPPINGTOALL, false),
                IsVisible = GetValue(valuesList, ISVISIBLE, true),
                HasDependencyRule =  GetValue(valuesList, HASDEPENDENCYRULE, false),
                ValidationLevel = GetValue(valuesList, VALIDATIONLEVEL, ValidationLevelType.NotApplicable, ValidationLevelType.Required, GetValue(valuesList, ISOBLIGATORY, ISOBLIGATORY_DEFAULT_VALUE)),
                TalsaVelRecommended = GetValue(valuesList, ISRECOMMENDED, false),
                TestModeConstant = GetValue(valuesList, TESTMODECONSTANT, string.Empty),
                RelativePositionForThisLevel = relativePositionOnThisLevel,
            };

            return treeNode;
        }


        /// <summary>
        /// Reads one unaryPositionGroups element. Its positionType attribute keys the entry, each
        /// child element is a group, and each grandchild contributes its path attribute. A missing
        /// positionType or path attribute throws KeyNotFoundException.
        /// </summary>
        private void BuildPositionGroupsForPositionType(XmlNode element, RMLSchemaData schemaData)
        {
            Dictionary<string, string> valuesList = BuildXMLNodeAttributesList(element);
            string positionType = valuesList[POSITIONTYPE];

            RMLSchemaUnaryPositionGroups positionGroups = new RMLSchemaUnaryPositionGroups();
            foreach (XmlNode groupNode in element.ChildNodes)
            {
                RMLSchemaUnaryPositionGroup group = new RMLSchemaUnaryPositionGroup();
                foreach(XmlNode pathNode in groupNode.ChildNodes)
                {
                    string path = BuildXMLNodeAttributesList(pathNode)[PATH];
                    group.AddPath(path);
                }

                positionGroups.AddGroup(group);
            }

            schemaData.PositionGroups.Add(positionType, positionGroups);
        }


        /// <summary>
        /// Each child element yields one rule holding a single path. pathToValue is optional and
        /// defaults to empty, while path and applyMappingToAllType are required.
        /// </summary>
        private void BuildApplyToAllMappingRulesForPositionType(XmlNode element, RMLSchemaData schemaData)
        {
            Dictionary<string, string> valuesList = BuildXMLNodeAttributesList(element);
            string positionType = valuesList[POSITIONTYPE];

            RMLSchemaApplyToAllMappingRules allMappingRules = new RMLSchemaApplyToAllMappingRules();
            foreach (XmlNode ruleNode in element.ChildNodes)
            {
                RMLSchemaApplyToAllMappingRule rule = new RMLSchemaApplyToAllMappingRule();
                Dictionary<string, string> ruleValuesList = BuildXMLNodeAttributesList(ruleNode);

                string path = ruleValuesList[PATH];
                string pathToValue = string.Empty;

                if (ruleValuesList.ContainsKey(PATHTOVALUE))
                {
                    pathToValue = ruleValuesList[PATHTOVALUE];
                }
                // Unlike the GetValue helpers, this Enum.Parse has no fallback: an unknown type
                // name throws and aborts the whole load.
                ApplyMappingToAllType applyMappingToAllType = (ApplyMappingToAllType)Enum.Parse(typeof(ApplyMappingToAllType), ruleValuesList[APPLYMAPPINGTOALLTYPE]);

                rule.AddApplyToAllMappingRule(path, pathToValue, applyMappingToAllType);

                allMappingRules.AddRule(rule);
            }

            schemaData.ApplyMappingToAllRules.Add(positionType, allMappingRules);
        }



        /// <summary>
        /// Each child element is a rule with a required sourcePath and state, and its own children
        /// are dependency items, each of which needs targetPath, type and value attributes.
        /// </summary>
        private void BuildDependencyRulesForPositionType(XmlNode element, RMLSchemaData schemaData)
        {
            Dictionary<string, string> valuesList = BuildXMLNodeAttributesList(element);
            string positionType = valuesList[POSITIONTYPE];

            RMLSchemaDependencyRules allDependencyRules = new RMLSchemaDependencyRules();
            foreach (XmlNode dependencyRuleNode in element.ChildNodes)
            {
                Dictionary<string, string> ruleValuesList = BuildXMLNodeAttributesList(dependencyRuleNode);

                string sourcePath = ruleValuesList[SOURCEPATH];
                // An unknown state name throws here, as an unknown item type does in the parse
                // below.
                DependencyState state = (DependencyState)Enum.Parse(typeof(DependencyState), ruleValuesList[STATE]);

                List<RMLSchemaDependencyItem> valueList = new List<RMLSchemaDependencyItem>();

                foreach (XmlNode valueNode in dependencyRuleNode.ChildNodes)
                {
                    Dictionary<string, string> valuesList1 = BuildXMLNodeAttributesList(valueNode);

                    string path = valuesList1[TARGETPATH];
                    DependencyItemType type = (DependencyItemType)Enum.Parse(typeof(DependencyItemType), valuesList1[TYPE]);

                    // Convert.ToBoolean accepts "true" or "false" in any case; anything else, such
                    // as "1", throws FormatException.
                    bool value = Convert.ToBoolean(valuesList1[VALUE]);

                    RMLSchemaDependencyItem valueItem = new RMLSchemaDependencyItem(path, type, value);

                    valueList.Add(valueItem);
                }

                // A rule with no child elements is still added, with an empty item list.
                RMLSchemaDependencyRule dependencyRule = new RMLSchemaDependencyRule(sourcePath, state, valueList);

                allDependencyRules.AddRule(dependencyRule);
            }

            schemaData.DependencyRules.Add(positionType, allDependencyRules);
        }
    }
}
