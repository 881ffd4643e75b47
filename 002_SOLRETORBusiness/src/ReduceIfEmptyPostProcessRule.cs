/*
 * Defines a post-processing rule that reports a match when a mapped data value, formatted as
 * escaped text, equals a configured string. The check walks the related elements whose key equals
 * ConditionNode and looks up each element's column index. It formats that row's cell by the
 * column's type and compares the result to ConditionValue. The XmlType name lets the base class's
 * XmlSerializer write the rule under the element name reduceIfEmptyRule.
 */
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRETOR.Business
{
    [XmlType("reduceIfEmptyRule")]
    public class ReduceIfEmptyPostProcessRule : PostProcessRule
    {
        private const string REDUCE_IF_EMPTY = "reduceIfEmptyRule";

        [XmlAttribute("conditionNode")]
        public string ConditionNode { get; set; }

        [XmlAttribute("conditionValue")]
        public string ConditionValue { get; set; }

        readonly string DEFAULT_CONDITION_VALUE = string.Empty;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it sets every string to empty, so an
        /// unconfigured rule compares against an empty condition value.
        /// </summary>
        public ReduceIfEmptyPostProcessRule()
        {
            RuleType = PostProcessRuleType.ReduceIfEmpty;
            WorkingNode = string.Empty;
            ConditionNode = string.Empty;
            ConditionValue = DEFAULT_CONDITION_VALUE;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then overwrites its defaults with the given
        /// values.
        /// </summary>
        public ReduceIfEmptyPostProcessRule(string workingNode, string conditionNode, string conditionValue) : this()
        {
            RuleType = PostProcessRuleType.ReduceIfEmpty;
            WorkingNode = workingNode;
            ConditionNode = conditionNode;
            ConditionValue = conditionValue;
        }

        /// <summary>
        /// Same as the three-argument form, but keeps the empty default condition value.
        /// </summary>
        public ReduceIfEmptyPostProcessRule(string workingNode, string conditionNode) : this()
        {
            RuleType = PostProcessRuleType.ReduceIfEmpty;
            WorkingNode = workingNode;
            ConditionNode = conditionNode;
            ConditionValue = DEFAULT_CONDITION_VALUE;
        }

        /// <summary>
        /// Indicate whether the condition is met or not.
        /// </summary>
        /// <param name="relatedElements">List of related Xml element (bounded with this post-processing rule).</param>
        /// <param name="dataRow">Data row that is currently processed.</param>
        /// <param name="dataIndices">Reference index list for this data</param>
        /// <returns>True or False about the state of the involved elements.</returns>
        public override bool CheckPostProcessCondition(List<KeyValuePair<string, XmlNode>> relatedElements,
                                                       DataRow dataRow, 
                                                       Dictionary<XmlNode, int> dataIndices)
        {
            // Keys are compared with ordinal string equality, so several elements can share one
            // key; each is checked in list order until one matches.
            foreach (var conditionNode in relatedElements.Where(o=>o.Key == ConditionNode))
            {
                // Elements with no recorded column index are skipped, which avoids a
                // KeyNotFoundException from the indexer.
                if(dataIndices.Keys.Contains(conditionNode.Value))
                {
                    var dataIndex = dataIndices[conditionNode.Value];
                    // The cell is formatted using its column's DataType, so the comparison is made
                    // against formatted text rather than the raw cell object.
                    string nodeValue = StringHelper.ApplyDataFormatting(QueryFieldValueFormat.EscapeText,
                                                                        dataRow[dataIndex],
                                                                        dataRow.Table.Columns[dataIndex].DataType);
                    if(this.ConditionValue == nodeValue)
                        return true;
                }
            }
            // Also reached when relatedElements holds no entry for ConditionNode.
            return false;
        }
    }
}
