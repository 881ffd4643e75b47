/*
 * Holds one custom bucket row to reload: its row ID, mapped column name and node type, plus
 * optional IDs of a calculated field, a lookup rule and a post-process rule. Only the constructor
 * sets them, since the setters are private.
 */
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.GlobalCustomBuckets
{
    public class CustomBucketReloadItem
    {
        public int CustomBucketRowID { get; private set; }
        public string MappedColumnName { get; private set; }
        public CustomBucketNodeType NodeType { get; private set; }
        public int? CalculatedFieldID { get; private set; }
        public int? LookUpRuleID { get; private set; }
        public int? PostProcessRuleID { get; private set; }

        /// <summary>
        /// The calculatedField argument fills CalculatedFieldID, and any of the three optional IDs
        /// may be null.
        /// </summary>
        public CustomBucketReloadItem(int customBucketRowID, string mappedColumnName,
            CustomBucketNodeType nodeType, int? calculatedField, 
            int? lookUpRuleID, int? postProcessRuleID)
        {
            this.CustomBucketRowID = customBucketRowID;
            this.MappedColumnName = mappedColumnName;
            this.NodeType = nodeType;
            this.CalculatedFieldID = calculatedField;
            this.LookUpRuleID = lookUpRuleID;
            this.PostProcessRuleID = postProcessRuleID;
        }
    }
}
