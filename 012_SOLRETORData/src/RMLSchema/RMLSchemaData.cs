using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Data
{
    /// <summary>
    /// A loaded RML schema: its configuration, the node tree of each position type, and the unary
    /// groups, apply-to-all rules and dependency rules, each keyed by position name.
    /// </summary>
    public class RMLSchemaData
    {
        public RMLSchemaData()
        {
            PositionsTree = new RMLPositionsTree();
            PositionGroups = new Dictionary<string, RMLSchemaUnaryPositionGroups>();
            ApplyMappingToAllRules = new Dictionary<string, RMLSchemaApplyToAllMappingRules>();
            DependencyRules = new Dictionary<string, RMLSchemaDependencyRules>();
        }

        public RMLSchemaConfiguration RMLSchemaConfiguration { get; set; }
        public int ConfigurationVersion { get; set; }
        public RMLPositionsTree PositionsTree { get; private set; }
        public Dictionary<string, RMLSchemaUnaryPositionGroups> PositionGroups { get; private set; }
        public Dictionary<string, RMLSchemaApplyToAllMappingRules> ApplyMappingToAllRules { get; private set; }
        public Dictionary<string, RMLSchemaDependencyRules> DependencyRules { get; private set; }

        public void Clear()
        {
            PositionsTree.Positions.Clear();
            PositionGroups.Clear();
            ApplyMappingToAllRules.Clear();
            DependencyRules.Clear();
        }

        /// <summary>
        /// The unary group of the position that holds xsltPath, or null.
        /// </summary>
        public RMLSchemaUnaryPositionGroup GetUnaryPositionGroupForMappingTreeItem(string positionName, string xsltPath)
        {
            RMLSchemaUnaryPositionGroups groups;
            if (positionName == null || !PositionGroups.TryGetValue(positionName, out groups))
            {
                return null;
            }

            return groups.Groups.FirstOrDefault(group => group.XSLTPathsToUnaryItems.Contains(xsltPath));
        }

        /// <summary>
        /// The apply-to-all rule of the position for the item at xsltPath, or null.
        /// </summary>
        public RMLSchemaApplyToAllMappingRule GetApplyToAllMappingRulesForMappingTreeItem(string positionName, string xsltPath)
        {
            RMLSchemaApplyToAllMappingRules rules;
            if (positionName == null || !ApplyMappingToAllRules.TryGetValue(positionName, out rules))
            {
                return null;
            }

            return rules.Rules.FirstOrDefault(rule => rule.XSLTPath == xsltPath);
        }
    }
}
