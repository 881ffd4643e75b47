/*
 * Per-layer loading step that repairs post-process rule data after a project is loaded. It first
 * clears every mapping tree item reference to a post-process rule ID that no longer exists. It
 * then rewrites condition nodes that are not under their parent node so that they sit under the
 * parent's containing path. The step always reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    internal class FixPostProcessRulesConfigurationStep : BaseStateLayerProgressiveLoaderStep
    {
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return ProgressiveLoaderStepType.FixPostProcessRulesConfiguration;
        }

        public override bool Load(StateLayer stateLayer)
        {
            #region fix: can not delete post process rule reference in mapping tree item

            List<MappingTreeItemsRow> allMappingItems = stateLayer.GetMappingTreeItemsForAllPositions();

            IEnumerable<PostProcessRulesRow> postProcessRules = stateLayer.GetAllPostProcessRuleRows(); 

            foreach(MappingTreeItemsRow treeRow in allMappingItems)
            {   
                if(!treeRow.IsPostProcessRuleIDNull())
                {
                    int ruleId = treeRow.PostProcessRuleID;

                    // Each referencing tree row scans the whole rule set, so the cost grows with
                    // tree items times rules.
                    if(postProcessRules.Where(rule => rule.ID == ruleId).Count() == 0)
                    {
                        // Rule with such is does not exist
                        treeRow.SetPostProcessRuleIDNull();
                    }
                }
            }

            #endregion

            #region fix: can not save the node condition relative to parent node in post process rules file
            foreach(PostProcessRulesRow rule in postProcessRules)
            {
                string parentNode = rule.ParentNode;
                string coditionNode = rule.ConditionNode;

                // A rule with an empty parent or condition node, or whose condition already starts
                // with the parent path, is left unchanged.
                if(!string.IsNullOrEmpty(parentNode) && 
                   !string.IsNullOrEmpty(coditionNode) &&
                   !coditionNode.StartsWith(parentNode))
                {
                    int pos = parentNode.LastIndexOf('/');
                    // For parent "/a/b/c" and condition "d/e", the last '/' is at index 4, so the
                    // prefix is "/a/b/" and the condition becomes "/a/b/d/e". A condition already
                    // starting with "/a/b/", or a parent with no '/', is not touched.
                    if(pos != -1 && !coditionNode.StartsWith(parentNode.Substring(0, pos + 1)))
                    {
                        string str = parentNode.Substring(0, pos + 1) + coditionNode;
                        rule.ConditionNode = str;
                    }
                }
            }

            #endregion

            return true;
        }        
    }
}
