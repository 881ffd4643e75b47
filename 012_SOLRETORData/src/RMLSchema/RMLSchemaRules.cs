using System.Collections.Generic;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Data
{
    /// <summary>
    /// A group of unary items: XSLT paths of which only one may be active at a time.
    /// </summary>
    public class RMLSchemaUnaryPositionGroup
    {
        public RMLSchemaUnaryPositionGroup()
        {
            XSLTPathsToUnaryItems = new List<string>();
        }

        public List<string> XSLTPathsToUnaryItems { get; private set; }

        public void AddPath(string path)
        {
            XSLTPathsToUnaryItems.Add(path);
        }
    }

    /// <summary>
    /// The unary groups of one position type.
    /// </summary>
    public class RMLSchemaUnaryPositionGroups
    {
        public RMLSchemaUnaryPositionGroups()
        {
            Groups = new List<RMLSchemaUnaryPositionGroup>();
        }

        public List<RMLSchemaUnaryPositionGroup> Groups { get; private set; }

        public void AddGroup(RMLSchemaUnaryPositionGroup group)
        {
            Groups.Add(group);
        }
    }

    /// <summary>
    /// How the mapping of the item at XSLTPath is applied to all position types.
    /// </summary>
    public class RMLSchemaApplyToAllMappingRule
    {
        public string XSLTPath { get; private set; }
        public string XSLTPathToValue { get; private set; }
        public ApplyMappingToAllType RuleType { get; private set; }

        public void AddApplyToAllMappingRule(string path, string pathToValue, ApplyMappingToAllType ruleType)
        {
            XSLTPath = path;
            XSLTPathToValue = pathToValue;
            RuleType = ruleType;
        }
    }

    /// <summary>
    /// The apply-to-all rules of one position type.
    /// </summary>
    public class RMLSchemaApplyToAllMappingRules
    {
        public RMLSchemaApplyToAllMappingRules()
        {
            Rules = new List<RMLSchemaApplyToAllMappingRule>();
        }

        public List<RMLSchemaApplyToAllMappingRule> Rules { get; private set; }

        public void AddRule(RMLSchemaApplyToAllMappingRule rule)
        {
            Rules.Add(rule);
        }
    }

    /// <summary>
    /// One flag that a dependency rule sets on the item at TargetXSLTPath.
    /// </summary>
    public class RMLSchemaDependencyItem
    {
        public RMLSchemaDependencyItem(string targetPath, DependencyItemType type, bool value)
        {
            TargetXSLTPath = targetPath;
            Type = type;
            Value = value;
        }

        public string TargetXSLTPath { get; private set; }
        public DependencyItemType Type { get; private set; }
        public bool Value { get; private set; }
    }

    /// <summary>
    /// The items that change when the item at SourcePath is activated or deactivated.
    /// </summary>
    public class RMLSchemaDependencyRule
    {
        public RMLSchemaDependencyRule(string sourcePath, DependencyState state, List<RMLSchemaDependencyItem> items)
        {
            SourcePath = sourcePath;
            State = state;
            DependencyItems = items;
        }

        public string SourcePath { get; private set; }
        public DependencyState State { get; private set; }
        public IEnumerable<RMLSchemaDependencyItem> DependencyItems { get; private set; }
    }

    /// <summary>
    /// The dependency rules of one position type.
    /// </summary>
    public class RMLSchemaDependencyRules
    {
        public RMLSchemaDependencyRules()
        {
            rules = new List<RMLSchemaDependencyRule>();
        }

        private readonly List<RMLSchemaDependencyRule> rules;

        public IEnumerable<RMLSchemaDependencyRule> Rules
        {
            get { return rules; }
        }

        public void AddRule(RMLSchemaDependencyRule rule)
        {
            rules.Add(rule);
        }
    }
}
